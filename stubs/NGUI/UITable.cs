// Stand-in for NGUI: UITable (lays out its active children in columns, each cell as big as its widget).
using UnityEngine;

public class UITable : MonoBehaviour
{
    public int columns;
    public Vector2 padding = Vector2.zero;
    public bool hideInactive = true;
    public bool repositionNow;

    void Start()
    {
        Reposition();
    }

    void Update()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    public void Reposition()
    {
        float x = 0f, y = 0f, rowHeight = 0f;
        int col = 0;
        foreach (Transform child in transform)
        {
            if (hideInactive && !child.gameObject.activeSelf) continue;
            // Size comes from the child's own UIWidget only; NGUI measures all widgets below it
            // and widens each column to its widest cell.
            UIWidget w = child.GetComponent<UIWidget>();
            float width = w != null ? w.width : 0f;
            float height = w != null ? w.height : 0f;
            child.localPosition = new Vector3(x + padding.x, y - padding.y, child.localPosition.z);
            x += width + padding.x * 2f;
            if (height + padding.y * 2f > rowHeight) rowHeight = height + padding.y * 2f;
            if (columns > 0 && ++col >= columns)
            {
                col = 0;
                x = 0f;
                y -= rowHeight;
                rowHeight = 0f;
            }
        }
    }
}
