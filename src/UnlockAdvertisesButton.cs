/*
 * A Button3D whose press and release handlers reach the base only when clickable; a finished click
 * does nothing.
 */
using UnityEngine;
using VoxelBusters.DesignPatterns;
using VoxelBusters.NativePlugins;
using UI;

public class UnlockAdvertisesButton : Button3D 
{
	private void Awake()
	{
		base.Awake();
	}

	public new void OnMouseDown()
	{
		if (!this.clickable) {
			return;
		}

		base.OnMouseDown();
	}

	public new void OnMouseUp()
	{
		if (!this.clickable) {
			return;
		}

		base.OnMouseUp();
	}

	public new void OnMouseUpAsButton()
	{
		if (!this.clickable) {
			return;
		}
	}
}
