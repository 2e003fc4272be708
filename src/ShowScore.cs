/*
 * Spawns a floating score label from the object pool and styles it after whatever scored. Show
 * gets the camera and the prefab from the GetFontTool singleton, then attaches the spawned object
 * under the camera and hands the data to its ScoreAnimation. It then picks a colour from the tile,
 * item or blocker type and sets the text. Each SetColor overload first applies the same font, then
 * maps one enum value to a palette colour, with white as the fallback.
 */
using UnityEngine;

public class ShowScore  {

	Task task;
	private GetFontTool getFontData;
	private Transform camera;
	/// <summary>
	/// Offset added to the requested position, moving the label 1.5 units toward negative z.
	/// </summary>
	private Vector3 p = new Vector3(0,0,-1.5f);
	public ShowScore()
	{
	     getFontData = GetFontTool.GetInstance();
	}
	public void Show(FloatScoreData scoreData)
	{
		
		// The camera transform is fetched again on every call instead of being kept from the
		// constructor.
		camera = getFontData.GetTransform();

        // Shifts the caller's position by p before it is used, so (2,3,0) becomes (2,3,-1.5).
        scoreData.position += p;
		
		//create
		GameObject scoreObject  = ObjectPoolManager.SpawnLimited(getFontData.score,Vector3.zero,Quaternion.identity);
		Transform tran =scoreObject.transform;

        ScoreAnimation scoreAnim = tran.GetComponent<ScoreAnimation>();
        tk2dTextMesh textMesh = tran.GetComponent<tk2dTextMesh>();
        // ScoreAnimation fades from the text mesh's current alpha, so the fade-in starts from the
        // alpha of the palette colour chosen further down this method.
        scoreAnim.SetData(scoreData,textMesh);
	    // Parented to the camera so the label follows it; the position is then set in world space,
	    // so the parent does not shift where the label first appears.
	    tran.parent = camera;
		// Starts at zero scale; ScoreAnimation grows it toward sizeFactor.
		tran.localScale = Vector3.zero;
		tran.position = scoreData.position;
		tran.eulerAngles = Vector3.zero;
		tran.localScale = Vector3.zero;
		
        
        // A tile, when present, decides the colour; otherwise the colour comes from
        // scoreData.blocker.
        if(scoreData.tile != null)
        {
            //5種普通瓷磚,包含延時炸彈和狂暴時間
            TileBehaviour tileData = scoreData.tile;
            // The seven listed plain or special types take their element's colour. An Item tile
            // takes its item's colour, and any other tile type uses the tile-type overload.
            if(tileData.tileType == TileTypeEnum.Normal || tileData.tileType == TileTypeEnum.DiscolourTile || tileData.tileType == TileTypeEnum.TimeBomb || tileData.tileType == TileTypeEnum.TimeBonus || tileData.tileType == TileTypeEnum.MatchT ||tileData.tileType == TileTypeEnum.SpecialHorizon ||tileData.tileType == TileTypeEnum.SpecialVertical ) {
				
				
                //拿tile type
                TileElementEnum tileType = tileData.tileElementType;
                SetColor(tileType,textMesh);
				
            }
            else if(tileData.tileType == TileTypeEnum.Item)
            {
                ItemTypeEnum tileType = tileData.itemType;
                SetColor(tileType,textMesh);
            }
            else
            {
                TileTypeEnum tileType = tileData.tileType;
                 SetColor(tileType,textMesh);
            }
            // 障礙物
            
        }
        else
        {
            //blockerob
            if(scoreData.blocker.blockerType == BlockerTypeEnum.ColorStar)
            {
                // Only ColorStar blockers are coloured by their element; every other blocker is
                // coloured by its type.
                SetColor(scoreData.blocker.blockerElementType,textMesh);
            }
            else
            {
               SetColor(scoreData.blocker.blockerType,textMesh);
            }
            
        
        }
        SetString(scoreData.content,textMesh);
        
    }
    // 改變顏色
    void SetColor(TileElementEnum element,tk2dTextMesh textMesh)
    {
        //改顏色
        textMesh.font = getFontData.abandonation;
        
        // Six elements map to six palette colours; any other value gets white.
        switch(element)
        {
            
            case TileElementEnum.TileFire:
                textMesh.color = getFontData.red;
                break;
            case TileElementEnum.TileSun:
                textMesh.color = getFontData.yellow;
                break;
            case TileElementEnum.TileWater:
                textMesh.color = getFontData.blue;
                break;
            case TileElementEnum.TileMashroom:
                textMesh.color = getFontData.orange;
                break;
            case TileElementEnum.TileTree:
                textMesh.color = getFontData.green;
                break;
            case TileElementEnum.TileFlower:
                textMesh.color = getFontData.purple;
                break;
             default:
                  textMesh.color = getFontData.white;
                break;
        }
        
    }
    void SetColor(TileTypeEnum tileType,tk2dTextMesh textMesh)
    {
        //改顏色
        textMesh.font = getFontData.abandonation;
        
        // Only QuickSand gets its own colour; SpiderWeb and every other type show white.
        switch(tileType)
        {
            
            case TileTypeEnum.QuickSand:
                textMesh.color = getFontData.stoneColor;
                break;
            case TileTypeEnum.SpiderWeb:
                textMesh.color = getFontData.white;
                break;
             default:
                  textMesh.color = getFontData.white;
                break;
        }
        
    }
    // 改變顏色 blocker
    void SetColor(BlockerElementEnum blockerElement,tk2dTextMesh textMesh)
    {
        //改顏色
        textMesh.font = getFontData.abandonation;
        // The same six-colour mapping as for tile elements, keyed by the blocker's element.
        switch(blockerElement)
        {
            case BlockerElementEnum.StartFire:
                textMesh.color = getFontData.red;
                break;
            case BlockerElementEnum.StartSun:
                textMesh.color = getFontData.yellow;
                break;
            case BlockerElementEnum.StartWater:
                textMesh.color = getFontData.blue;
                break;
            case BlockerElementEnum.StartMashroom:
                textMesh.color = getFontData.orange;
                break;
            case BlockerElementEnum.StartTree:
                textMesh.color = getFontData.green;
                break;
            case BlockerElementEnum.StartFlower:
                textMesh.color = getFontData.purple;
                break;
            default:
                 textMesh.color = getFontData.white;
                break;
        }
        
    }
    void SetColor(BlockerTypeEnum blockerType,tk2dTextMesh textMesh)
    {
        //改顏色
        textMesh.font = getFontData.abandonation;
        // Ice and HeavyIce share iceBlue, Stone and Cage have their own colours, and the rest show
        // white.
        switch(blockerType)
        {
            case BlockerTypeEnum.HeavyIce:
                textMesh.color = getFontData.iceBlue;
                break;
            case BlockerTypeEnum.Ice:
                textMesh.color = getFontData.iceBlue;
                break;
            case BlockerTypeEnum.Stone:
                textMesh.color = getFontData.stoneColor;
                break;
            case BlockerTypeEnum.Cage:
                textMesh.color = getFontData.cageColor;
                break;
            default:
                 textMesh.color = getFontData.white;
                break;
        }
        
    }
    // 改變顏色 item , 打了item後會跳出分數
    void SetColor(ItemTypeEnum itemType,tk2dTextMesh textMesh)
    {
         textMesh.font = getFontData.abandonation;
        
        // The bowling ball and the cake reuse red and yellow; the other four items have their own
        // colours.
        switch(itemType)
        {
            case ItemTypeEnum.BowlingBall:
                textMesh.color = getFontData.red;
                break;
            case ItemTypeEnum.Cake:
                textMesh.color = getFontData.yellow;
                break;
            case ItemTypeEnum.FryingPan:
                textMesh.color = getFontData.panColor;
                break;
            case ItemTypeEnum.Meteor:
                textMesh.color = getFontData.meteorColor;
                break;
            case ItemTypeEnum.Lighting:
                textMesh.color = getFontData.lightingColor;
                break;
            case ItemTypeEnum.SlingShot:
                textMesh.color = getFontData.slingshotColor;
                 break;
            default:
                 textMesh.color = getFontData.white;
                break;
        }
    }   
    /// <summary>
    /// Sets only the text; the font and colour come from the SetColor call made just before this in
    /// Show.
    /// </summary>
    void SetString(string content,tk2dTextMesh textMesh)
    {
         //改字
        textMesh.text = content;
    }
        
}
