/*
 * Shows status text from the Play Games sign-in and purchase flows: both event handlers write the
 * incoming string into one Text field, so the latest message replaces the previous one.
 */
using UnityEngine;
using UnityEngine.UI;

//<summary>
//This class is responsible for UI related stuffs. 
//</summary>
public class UIScript : MonoBehaviour {

	//<summary>
	//Singleton reference for this class.
	//</summary>
	public static UIScript Instance{ get; private set; }

	//<summary>
	//Text used to display status messages.
	//</summary>
	[SerializeField]
	private Text statusTxt;


	/// <summary>
	/// Relies on PlayGamesScript.Instance already being set when this Awake runs, since it
	/// subscribes there.
	/// </summary>
	private void Awake () {

		//Setting singleton reference for this class.
		Instance = this; 

		//Registering for debug messages.
		PlayGamesScript.Instance.DebugMessageEvent += OnDebugMessage;
	}


	private void Start () {
	
		//Registering for IAP debug messages.
		PurchaseManager.Instance.DebugMsg += OnDebugMsg;

	}
	
	private void OnDebugMsg (string message) {
		
		//Display Debug Message.
		statusTxt.text = message;

	}

	//<summary>
	//This method will get called whenever sample needs to debug their status.
	//</summary>
	private void OnDebugMessage (string message) {

		//Display Debug Message.
		statusTxt.text = message;

	}

}
