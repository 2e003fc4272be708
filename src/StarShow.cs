/*
 * Shows a star rating by switching on the first count tk2dSprite children and hiding the rest.
 */
using UnityEngine;

public class StarShow : MonoBehaviour
{
    private tk2dSprite[] _starsTextures;
    
    private void Awake()
    {
        if (_starsTextures == null || _starsTextures.Length == 0)
        {
            // GetComponentsInChildren also includes this object's own sprite and returns sprites
            // in hierarchy order, which decides which stars light first.
            _starsTextures = transform.GetComponentsInChildren<tk2dSprite>();
        }
    }
    
    public void UpdateStars(int count)
    {
        if (_starsTextures == null)
        {
            return;
        }
        
        for(int i = 0; i < _starsTextures.Length; i++)
        {
            _starsTextures[i].gameObject.SetActive(false);
        }
        
        if (count <= 0)
        {
            return;
        }
        
        // E.g. count 5 with three sprites shows all three; a count of zero or less has already
        // returned with every star hidden.
        int startCount = Mathf.Min(count, _starsTextures.Length);
        
        for(int i = 0; i < startCount; i++)
        {
            _starsTextures[i].gameObject.SetActive(true);
        }
    }
    
}
