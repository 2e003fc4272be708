/*
 * Caches the "MyPicture" child sprite in Awake so that SetPictureShow can show or hide it.
 * SetPictureShow therefore cannot be used before Awake has run.
 */
using UnityEngine;

public class PlayerButton : MonoBehaviour {

	private string _playerID;
	private string _playerName;
	private float _playerScore;
	private tk2dSprite _playerPicture;
	public Texture2D PlayerPicture
	{
		set
		{
		}
	}
    public bool SetPictureShow
    {
        set
        {
            _playerPicture.gameObject.SetActive(value);
        }
    }
    void Awake()
    {
        _playerPicture = transform.FindChild ("MyPicture").GetComponent<tk2dSprite> ();
    }
}
