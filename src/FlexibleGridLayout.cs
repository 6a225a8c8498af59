/*
 * Lays out children in a square grid sized from their count, stretching each cell to fill this
 * rect minus padding and spacing. SetLayoutHorizontal places children on both axes and overwrites
 * cellSize each pass.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlexibleGridLayout : LayoutGroup
{
    public int rows;
    public int columns;
    public Vector2 cellSize;
    public Vector2 spacing;

    public override void CalculateLayoutInputVertical()
    {

    }

    public override void SetLayoutHorizontal()
    {
        base.CalculateLayoutInputHorizontal();

        // Rows and columns both equal the ceiling of the square root of the child count: 5
        // children give a 3 by 3 grid with two rows filled.
        float sqrRt = Mathf.Sqrt(rectChildren.Count);
        int rowCount = Mathf.CeilToInt(sqrRt);
        int columnCount = Mathf.CeilToInt(sqrRt);

        float parentWidth = rectTransform.rect.width;
        float parentHeight = rectTransform.rect.height;

        // With width 300, 3 columns, spacing.x 10 and no padding, each cell is 100 - 6.67 = 93.33
        // wide.
        float cellWidth = (parentWidth / (float)columnCount) - (spacing.x / (float)columnCount) * 2 // Subtract spacing while calculating
            - ((float)padding.right / (float)columnCount) - ((float)padding.left / (float)columnCount); // Subtract horizontal padding
        float cellHeight = (parentHeight / (float)rowCount) - (spacing.y / (float)rowCount) * 2 // Subtract spacing while calculating
            - ((float)padding.top / (float)rowCount) - ((float)padding.bottom / (float)rowCount); // Subtract vertical padding

        cellSize.x = cellWidth;
        cellSize.y = cellHeight;

        int columnCounter = 0;
        int rowCounter = 0;

        for (int i = 0; i < rectChildren.Count; i++)
        {
            // Children fill row by row: with 3 columns, child 4 lands in row 1, column 1.
            rowCounter = i / columnCount;
            columnCounter = i % columnCount;
            RectTransform item = rectChildren[i];
            // Offsets run from the top-left, stepping one cell plus one spacing per column or row
            // after the padding.
            var xPos = (cellSize.x * columnCounter) + (spacing.x * columnCounter) + padding.left;
            var yPos = (cellSize.y * rowCounter) + (spacing.y * rowCounter) + padding.top;

            SetChildAlongAxis(item, 0, xPos, cellSize.x);
            SetChildAlongAxis(item, 1, yPos, cellSize.y);

        }
    }

    public override void SetLayoutVertical()
    {
    }
}
