/*
 * Recycles a fixed pool of cells for a long vertical list. InitPosition must run first: it lays
 * out the cells and records the starting y. Each frame, Update works out the first visible row
 * from how far this object has moved. When that row changes, Update moves only the cells whose row
 * changed and calls SetCellInfo(index, row). Row r always uses cell r % cellsCount at y = startY +
 * r * marginY.
 */
using UnityEngine;

public class UIReusableTable : MonoBehaviour
{
    public delegate void SetCellInfoDelegate(int index, int row);

    public GameObject[] cellsArray;

    public int startY;

    public int marginY;

    public float parentStartY;

    public int indexMin;
    public int indexMax;

    public int cellsCount;

    // delegate functions.
    public SetCellInfoDelegate SetCellInfo;

    private int mCurrentStartRow = 0;

	// Use this for initialization
	void Start ()
    {
	}

    public void InitPosition()
    {
        for (int i = 0; i < cellsArray.Length; ++i)
        {
            cellsArray[i].transform.localPosition = new Vector3(0, startY + i * marginY, 0);
        }
        mCurrentStartRow = 0;
        parentStartY = gameObject.transform.localPosition.y;
    }

    int GetStartRow()
    {
        // Example: moving 250 with marginY -100 gives 2.5, which truncates to row 2. The result is
        // then clamped to indexMin..indexMax.
        int iStartRow = (int)((gameObject.transform.localPosition.y - parentStartY) / (-marginY));

        if (iStartRow < indexMin)
            iStartRow = indexMin;
        else if (iStartRow > indexMax)
            iStartRow = indexMax;

        return iStartRow;
    }

    int GetCellIndexFromRowID(int row)
    {
        return row % cellsCount;
    }

    /// <summary>
    /// Returns the row inside the window that starts at startRow and maps to this cell, or -1 if
    /// there is none.
    /// </summary>
    int GetRowIDFromIndex(int startRow, int index)
    {
        for (int i = startRow; i < startRow + cellsCount; i++)
        {
            if (i % cellsCount == index)
                return i;
        }
        
        return -1;
    }

    void UpdateCellToRow(int row)
    {
        int index = GetCellIndexFromRowID(row);
        cellsArray[index].transform.localPosition = new Vector3(0, startY + row * marginY, 0);

        // delegate to set info.
        if (SetCellInfo != null)
        {
            SetCellInfo(index, row);
        }
    }

    // Update is called once per frame
    void Update () 
    {
        int startRow = GetStartRow();

        if (mCurrentStartRow != startRow)
        {
            for (int i = startRow; i < startRow + cellsCount; i++)
            {
                // Example with cellsCount 5, moving from start 2 to 3: only row 7 (cell 2, which
                // held row 2) differs, so only one cell is moved and refilled.
                if (i != GetRowIDFromIndex(mCurrentStartRow, GetCellIndexFromRowID(i)))
                    UpdateCellToRow(i);
            }

            mCurrentStartRow = startRow;
        }
	}
}
