/*
 * Animates a pooled floating score label through a step counter kept on its FloatScoreData.
 * SetData must run first, because it stores the timings and the renderer. After that, each Update
 * raises the label while it is visible. Step 0 fades it in and grows it, step 1 holds it for
 * displayTime, and step 2 fades it out. Any later step returns the object through
 * ObjectPoolManager.Unspawn.
 */
using UnityEngine;

public class ScoreAnimation : MonoBehaviour {

	private float scaleFade;
    private float scale;
    private float fadeIn;
    private float fadeOut;
    private float displayTime;
    private FloatScoreData floatScoreData;

    private MeshRenderer meshRenderer;
    private tk2dTextMesh textMesh;

    void Start()
    {
    }

    public void SetData(FloatScoreData _floatScoreData,tk2dTextMesh _textMesh)
    {
        floatScoreData = _floatScoreData;
        // These are rates per second. A fadeInTime of 0.5 gives fadeIn 2, so alpha climbs by 1 in
        // half a second. fadeOut is negative, and scaleFade reaches sizeFactor in the same time as
        // the fade-in.
        fadeIn = 1.0f / floatScoreData.fadeInTime;
        fadeOut = - 1.0f / floatScoreData.fadeOutTime;
        scaleFade = _floatScoreData.sizeFactor / _floatScoreData.fadeInTime;
        displayTime = floatScoreData.displayTime;
        scale = 0.0f;

        meshRenderer = GetComponent<MeshRenderer>();
        textMesh = _textMesh;
        meshRenderer.enabled = true;
    }

    void Update()
    {
        Play();
    }

    void Play()
    {
        Rise();
        if(floatScoreData.step == 0)
        {

            Fade(fadeIn);
            ScaleFade();
            return;
            
            
        }
        else if(floatScoreData.step == 1)
        {
          
            
            // The check comes before the countdown, so the step advances on the frame after
            // displayTime reaches zero.
            if(displayTime <= 0.0f)
            {
                floatScoreData.step ++;
                return;    
            }
            
            displayTime -= Time.deltaTime;
               
        }
        else if(floatScoreData.step == 2)
        {
            Fade(fadeOut);
            return;
            
        }
        else
        {
            //退養
            ObjectPoolManager.Unspawn(transform);
        }
        
    }
   
    
    void ScaleFade()
    {
        // The scale is applied before it grows, so the shown size trails the stored value by one
        // frame; the stored value is capped at sizeFactor.
        transform.localScale = new Vector3(scale,scale,scale);

        scale += scaleFade * Time.deltaTime;
        if(scale > floatScoreData.sizeFactor)
        {
            scale = floatScoreData.sizeFactor;
        }
    }

    void Fade(float fade)
    {
      
        // Alpha is brought down to 1 first, so a fade-out starts from full opacity even if the
        // fade-in overshot.
        if(textMesh.color.a > 1.0f)
        {
            Color _temp = textMesh.color;
            _temp.a = 1.0f;
            textMesh.color = _temp;
        }
        
        textMesh.color += new Color(0,0,0,fade  * Time.deltaTime);
       
        // Either end of the range advances the step. Reaching 1 ends the fade-in; reaching 0 ends
        // the fade-out and hides the mesh, which also stops Rise.
        if(textMesh.color.a >= 1.0f)
        {
            floatScoreData.step ++;
        }
        else if(textMesh.color.a <= 0.0f)
        {
            floatScoreData.step ++;
            meshRenderer.enabled = false;
        }
    }
    void Rise()
    {
        if(meshRenderer.enabled)
        {
            transform.localPosition += new Vector3(0,Time.deltaTime * floatScoreData.floatSpeed,0 );
        }
        
    }
    
}
