/*
 * Arranges nine PackedSprite pieces into a frame of a given width and height. Corners sit at the
 * inner half extents, while edges and the middle are stretched with Setup to fill the space
 * between the corners, and all pieces may share one tint from a hex string. In 3-grid mode the top
 * row moves to the vertical center. The layout runs in Start and also sizes an optional UIButton's
 * BoxCollider, in the XY plane or, with xzPlane, in XZ.
 */
using UnityEngine;

public class NineGrid : MonoBehaviour {
    
    public PackedSprite upperLeft;
    public PackedSprite upper;
    public PackedSprite upperRight;
    public PackedSprite right;
    public PackedSprite lowerRight;
    public PackedSprite lower;
    public PackedSprite lowerLeft;
    public PackedSprite left;
    public PackedSprite middle;

    public string hexColor;

    public float width = 2.5f;
    public float height = 2.5f;
    public bool xzPlane;

    public bool useAs3Grid;

    public UIButton uiButton;

	// Use this for initialization
	void Start () {
        // Runs only once here; after changing width, height or the pieces, UpdateLayout must be
        // called again.
        UpdateLayout();
	}

    /// <summary>
    /// Unassigned pieces are skipped, so a grid with missing pieces can still be shown or hidden.
    /// </summary>
    public void Hide(bool hide)
    {
        if (upperLeft != null)
        {
            upperLeft.Hide(hide);
        }

        if (upper != null)
        {
            upper.Hide(hide);
        }
        
        if (upperRight != null)
        {
            upperRight.Hide(hide);
        }
        
        if (right != null)
        {
            right.Hide(hide);
        }
        
        if (lowerRight != null)
        {
            lowerRight.Hide(hide);
        }

        if (lower != null)
        {
            lower.Hide(hide);
        }

        if (lowerLeft != null)
        {
            lowerLeft.Hide(hide);
        }

        if (left != null)
        {
            left.Hide(hide);
        }
        
        if (middle != null)
        {
            middle.Hide(hide);
        }
    }

    public void UpdateLayout()
    {
        // Reparenting first makes the localPosition values set below relative to this grid.
        SetParent(upperLeft);
        SetParent(upper);
        SetParent(upperRight);
        SetParent(right);
        SetParent(lowerRight);
        SetParent(lower);
        SetParent(left);
        SetParent(lowerLeft);
        SetParent(middle);

        if (!string.IsNullOrEmpty(hexColor))
        {
            // This tinting has no null checks, so all nine pieces must be assigned whenever
            // hexColor is set.
            Color color =  ColorUtility.HexToColorOverbright(hexColor);
            upperLeft.SetColor(color);
            upper.SetColor(color);
            upperRight.SetColor(color);
            right.SetColor(color);
            lowerRight.SetColor(color);
            lower.SetColor(color);
            left.SetColor(color);
            lowerLeft.SetColor(color);
            middle.SetColor(color);
        }

        // upperLeft, upperRight and lowerLeft must be assigned before this point. Example: width 2.5 with
        // 0.5-wide corners gives an inner width of 1.5 and a half width of 0.75 × 0.99 = 0.7425.
        float innerWidth = width - upperLeft.width - upperRight.width;
        // Height is reduced by upperLeft and lowerLeft only; the right-hand corner heights are not
        // used.
        float innerHeight = height - upperLeft.height - lowerLeft.height;
        float innerHalfWidth = innerWidth / 2 * 0.99f;
        float innerHalfHeight = innerHeight / 2 * 0.99f;

        if(upperLeft == null)
        {
            MsgBox.Show("NO UPPER LEFT");
        }

        if(upperRight == null)
        {
            MsgBox.Show("NO UPPER RIGHT");
        }

        SetPosition(left, -innerHalfWidth, 0);
        SetPosition(right, innerHalfWidth, 0);
        SetPosition(lower, 0, -innerHalfHeight);
        // In 3-grid mode the upper row shares y = 0 with left, right and middle instead of sitting
        // at the top.
        if (!useAs3Grid)
        {
            SetPosition(upper, 0, innerHalfHeight);
            SetPosition(upperLeft, -innerHalfWidth, innerHalfHeight);
            SetPosition(upperRight, innerHalfWidth, innerHalfHeight);
        }
        else
        {
            SetPosition(upper, 0, 0);
            SetPosition(upperLeft, -innerHalfWidth, 0);
            SetPosition(upperRight, innerHalfWidth, 0);
        }
        SetPosition(lowerRight, innerHalfWidth, -innerHalfHeight);
        SetPosition(lowerLeft, -innerHalfWidth, -innerHalfHeight);
        SetPosition(middle, 0, 0);

        
        if (left != null)
        {
            // Edges keep the corner thickness across and stretch along the inner length; with an
            // inner height of 1.5, left becomes upperLeft.width by 1.5.
            left.Setup(upperLeft.width, innerHeight);
        }
        if (right != null)
        {
            right.Setup(upperRight.width, innerHeight);
        }
        if (upper != null)
        {
            upper.Setup(innerWidth, upperLeft.height);
        }
        if (lower != null)
        {
            lower.Setup(innerWidth, lowerLeft.height);
        }
        if (middle != null)
        {
            middle.Setup(innerWidth, innerHeight);
        }
        
        if (uiButton != null)
        {
            BoxCollider boxCollider = uiButton.GetComponent<BoxCollider>();
            float collideHeight = height;
            if (useAs3Grid)
            {
                // In 3-grid mode the collider spans only the upper piece's height instead of the
                // full height.
                collideHeight = upper.height;
            }

            // The collider has zero thickness on the axis the grid does not use.
            if (!xzPlane)
            {
                boxCollider.size = new Vector3(width, collideHeight, 0);
            }
            else
            {
                boxCollider.size = new Vector3(width, 0, collideHeight);
            }
        }
    }

    void SetParent(PackedSprite sprite)
    {
        if (sprite != null)
        {
            sprite.transform.parent = transform;
        }
    }

    /// <summary>
    /// Maps (x, y) to local X/Y, or to X/Z with y set to 0 when xzPlane is set, matching the
    /// collider's orientation.
    /// </summary>
    void SetPosition(PackedSprite sprite, float x, float y)
    {
        if (sprite != null)
        {
            if (!xzPlane)
            {
                sprite.transform.localPosition = new Vector3(x, y, 0);
            }
            else
            {
                sprite.transform.localPosition = new Vector3(x, 0, y);
            }
            
        }
    }
}
