/*
 * A popup handler whose interface methods do nothing. It only holds a camera and a curtain object
 * set through serialized fields.
 */
using UnityEngine;

public class GameCenterPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd 
{
	[SerializeField]
	private		Camera				cam;
	[SerializeField]
	private		GameObject			curtain;
	
	public void	DoDataExchange() 		{}
	public void OnEnterPopup(object param)	{}
	public void OnLeavePopup()				{}
}
