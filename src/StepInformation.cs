/*
 * Describes one tutorial step and applies it to a MenuPanel. Guide plays the pointer animation,
 * then SetMenupanel shows the localized guide text and places the guide arrow by a panel element
 * or level item. It also shows the mask when showGuideMask is set. OnExit hides the text group and
 * the arrow again. Separately, Update replays the pointer animation every three seconds.
 */
using UnityEngine;

public class StepInformation : MonoBehaviour {

    public ItemType itemType = ItemType.None;
    /// <summary>
    /// An empty key leaves the guide text group untouched; any other key is looked up through
    /// Language.Get.
    /// </summary>
    public string key = string.Empty;
    
    public ArrowPointTo arrowPointTo;
    public Vector3 guideArrowPosition;

    /// <summary>
    /// Local position and size of the guide text box; the size is truncated to int, so 274.9 would
    /// become 274.
    /// </summary>
    public Vector3 guideGroupPosition = new Vector3(-121.82f,-103.32f,0);
    public Vector2 guideGroupWidthAndHeight = new Vector2(274,140);

    public Transform backgroundMask1;
    public Transform backgroundMask2;
    public GameObject point;

    /// <summary>
    /// When set, PointAnimation returns at once, so neither Guide nor the timer moves the pointer.
    /// </summary>
    public bool isAnyKeyPass;

    public bool showLocalArraw = true;
    public bool showGuideMask;

    public bool showBackground = true;
    public bool isBuy;
    public bool delayShowBackground;

    /// <summary>
    /// Starts at 3, so the timer's first replay comes three seconds after Update begins running.
    /// </summary>
    private float time = 3f;
	
	public void Update () {
        time -= Time.deltaTime;
        if (time <= 0) {
            if (showLocalArraw) {
                PointAnimation();
            }
            
            time = 3;
        }
	    
	}

    public void Guide(MenuPanel panel)
    {
        if (showLocalArraw) {
            PointAnimation();
        }
        SetMenupanel(panel);
    }
    public void SetMenupanel(MenuPanel panel) {
        if (key != string.Empty) {
            panel._guideGroup.gameObject.SetActive(true);
            panel._guideLabel.text = Language.Get(key);
            panel._guideGroup.localPosition = guideGroupPosition;
            panel.guideLableBackground.width = (int)guideGroupWidthAndHeight.x;
            panel.guideLableBackground.height = (int)guideGroupWidthAndHeight.y;
        }
        if(arrowPointTo != ArrowPointTo.None) {
            panel.guideArrow.gameObject.SetActive(true);
            Transform arrow = panel.guideArrow.transform;
            // The scale is reset first because the witch-collection case mirrors the arrow with x
            // = -1, which would otherwise carry over to a later step.
            arrow.localScale = Vector3.one;
            switch (arrowPointTo) {
                case ArrowPointTo.PointToCollection:
                    // Each case copies a target's world position, then nudges the arrow in local
                    // units, here by (70,-70) from the label group.
                    arrow.position = panel._labelGroup.position;
                    arrow.localPosition += new Vector3(70, -70, 0);
                    break;
                case ArrowPointTo.PointToScore:
                    arrow.position = panel._scoreLabel.transform.position;
                    arrow.localPosition += new Vector3(40, -80, 0);
                    break;
                case ArrowPointTo.PointToWitchCollection:
                    arrow.position = panel._enemyCollectGrid.transform.position;
                    arrow.localScale = new Vector3(-1, 1, 1);
                    arrow.localPosition += new Vector3(-40, -85, 0);
                    break;
                case ArrowPointTo.PointToPrincessCollection:
                    arrow.position = panel._heroCollectGrid.transform.position;
                    arrow.localPosition += new Vector3(40, -85, 0);
                    break;
                case ArrowPointTo.PointToUse:
                    arrow.position = panel.useButton.position;
                    arrow.localPosition += new Vector3(180, -35, 0);
                    break;
                default:
                    // Uses the first level item whose type matches. The inner break leaves only
                    // the loop, and with no match the arrow keeps its previous position.
                    foreach (LevelItemComponent levelItemCom in panel._levelItemComponentList) {
                        if (levelItemCom.itemType == itemType) {
                            arrow.position = levelItemCom.transform.position;
                            arrow.localPosition += new Vector3(25, -15, 0);                    
                            UISprite ui = arrow.GetComponent<UISprite>();
                            ui.width = 70;
                            ui.height = 70;
                            break;
                        }
                    }
                    break;
            }
            
        }
        if (showGuideMask) {
            panel.guideMask.gameObject.SetActive(true);
        }
    }


    private void PointAnimation() {
        if (isAnyKeyPass) return;
        // Subtracting (-0.4,0.4,1) places the point 0.4 right of, 0.4 below and 1 lower on z than
        // the first mask.
        point.transform.localPosition = backgroundMask1.localPosition - new Vector3(-0.4f, 0.4f, 1);
        ScheduledTaskManager.main.WaitFor(0.7f).Then(delegate {
            // Unity's null check returns early if the point was destroyed during the 0.7 second
            // wait.
            if (point == null) {
                return;
            }
            
            point.SetActive(true);
            // 0.4 is the width and height of point object.
            float dur = Vector3.Distance(point.transform.position, backgroundMask2.position)/7;
            if (point.activeSelf) {
                LeanTween.moveLocal(point, backgroundMask2.localPosition - new Vector3(-0.4f, 0.4f, 1), dur).setDelay(0.5f).setOnComplete(HidePoint);
            }
        });
    }

    private void ShowArrow() {
        if (arrowPointTo != ArrowPointTo.None) {
        }
    }

    private void HidePoint(object obj) {
        // The point stays visible at the second mask for half a second before it is hidden.
        ScheduledTaskManager.main.WaitFor(0.5f).Then(delegate {
            if (point == null) {
                return;
            }
            point.SetActive(false);
        });
    }

    public void OnExit(MenuPanel panel) {
        panel._guideGroup.gameObject.SetActive(false);
        panel.guideArrow.gameObject.SetActive(false);
    }

}
