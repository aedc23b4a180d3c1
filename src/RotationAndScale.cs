/*
 * A serializable record that binds a rotation and a scale to a numbered module connector.
 */
using UnityEngine;

[System.Serializable]
public class RotationAndScale
{
	//номер
	public int number;
	//номер соединителя к которому привязать данные
	public ModuleConnector connector;
	//углы поворота
	public Vector3 rotation;
	//масштаб
	public Vector3 scale = new Vector3(1,1,1);
}
