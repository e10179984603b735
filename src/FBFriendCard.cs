/*
 * A recyclable list card for one FBUser. It shows the user's name and photo and a mark that
 * toggles on click. Reset clears the user and the mark before the card is reused.
 */
using UnityEngine;

public class FBFriendCard : BMRecycler
{
	// ItemField
	public 		GameObject		mark;
	public 		TextMesh		nameLabel;
	public		SpriteRenderer	photoFrame;
	// StateField
	private		FBUser			user;
	private		bool			didMark	= false;
	
	public		FBUser			User 	{ get { return user;}	}
	/// <summary>
	/// The setter keeps the mark object's visibility in step with the stored flag.
	/// </summary>
	public		bool			DidMark
	{
		set 
		{ 
			didMark = value; 
			mark.SetActive (didMark); 
		}
		get { return didMark; }
	}
	
	public override void Reset()
	{
		base.Reset();
		
		user = null;
		DidMark = false;
	}
	
	
	// onClick
	private void OnClickSelf()
	{
		BMSoundHelper.Play("button_click");
		DidMark = !DidMark;
	}
	
	// SetData
	public void SetData(FBUser _user)
	{
		user = _user;
		UpdateUserInfo();
	}
	
	public void UpdatePhoto(Texture2D picture)
	{
		if(picture != null)
		{
			Rect rect = new Rect(0, 0, picture.width, picture.height);
			Vector2 pivot = new Vector2(0f, 0f);
			// Uses the whole texture with a bottom-left pivot at 40 pixels per world unit. A null
			// picture leaves the current sprite as it is.
			photoFrame.sprite = Sprite.Create( picture, rect, pivot, 40f);
		}
		else
		{
		}
	}
	
	private void UpdateUserInfo()
	{
		nameLabel.text = this.user.Name;
	}
	
}
