/*
 * Lays out this object's children on a grid of fixed cell size, filling rows (Horizontal) or
 * columns (Vertical) and wrapping after maxPerCount items when that value is positive. Reposition
 * gathers the children, optionally sorted by name, and gets column and row counts from
 * GetHorizontalItemCount and GetVerticalItemCount. It shifts the origin by the pivot through
 * CalcOffsetX and CalcOffsetY, then places each child cell by cell. Setting repositionNow triggers
 * one Reposition on the next Update, in the editor as well.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

[ExecuteInEditMode]// Editorでも使ってしまう.
public class CasinoUIGrid : MonoBehaviour
{
	//=====================================
	// 定数
	//=====================================
	// 配置の向き
	public enum Arrangement
	{
		Horizontal,
		Vertical
	}

	// アンカー基準
	public enum PivotPosition
	{
		BottomLeft,
		Left,
		TopLeft,
		Top,
		TopRight,
		Right,
		BottomRight,
		Bottom,
		Center
	}

	//=====================================
	// インスペクター設定項目
	//=====================================
	public Arrangement		arrangement						= Arrangement.Horizontal;
	public PivotPosition	pivotPosition					= PivotPosition.Left;
	public Vector2			cellSize						= new Vector2(200, 200);
	/// <summary>
	/// Zero or less means no wrapping: all children go in one row (Horizontal) or one column
	/// (Vertical).
	/// </summary>
	public int				maxPerCount						= 0;
	public Vector3			offset							= Vector3.zero;
	public bool				hideInactive					= true;	// 非アクティブ状態の子は含まない
	public bool				sorted							= false;// 子の配置順を名前でソートする
	public bool				repositionNow					= false;

	//=====================================
	// 更新
	//=====================================
	/// <summary>
	/// 更新.
	/// </summary>
	private void Update()
	{
		if (repositionNow)
		{
			// The flag is cleared before the call, so setting it once runs one layout rather than
			// one per frame.
			repositionNow = false;
			Reposition();
		}
	}

	//=====================================
	// Public更新
	//=====================================
    /// <summary>
    /// 子供の配置を整理する
    /// </summary>
	public void Reposition()
	{
		Transform		myTransform	= transform;
		List<Transform>	childList	= GetChildren(hideInactive);// アクティブ状態で登録
		
		// ソートが必要？
		if(sorted)	childList	= childList.OrderBy(t => t.name).ToList();
		
		// 登録数のチェック.
		int numChildren	= childList.Count();
		// With no children, nothing is moved.
		if (0 < numChildren)
		{
			// 表示領域サイズ.
			int columnCount	= GetHorizontalItemCount(numChildren);
			int rowCount	= GetVerticalItemCount(numChildren);
			float width		= cellSize.x;
			float height	= cellSize.y;
			// Spans are measured between the first and last cell centres, hence count minus one.
			// Example: Horizontal, maxPerCount 3, 5 children, 200x200 cells, pivot Left gives 3
			// columns and 2 rows, spans of 400 and 200, and origin (0, 100), so the children land
			// at (0,100), (200,100), (400,100), (0,-100) and (200,-100).
			float panelWidth= 0 < columnCount ? (columnCount-1)*width  : 0;
			float panelHight= 0 < rowCount    ? (rowCount-1)*height : 0;
			float originX	= CalcOffsetX(panelWidth);
			float originY	= CalcOffsetY(panelHight);
			
			int rowIdx = 0;
			int colIdx = 0;
			foreach (Transform child in childList)
			{
				// The child's own z is kept, and offset, including its z, is added after the grid
				// position.
				float z		= child.localPosition.z;
				child.localPosition	= new Vector3( (width*colIdx + originX), (-height*rowIdx + originY), z) + offset;
				
				// 行末に来たら改行し１列目から
				switch( arrangement )
				{
				case Arrangement.Horizontal:
					// Horizontal fills a row left to right and then starts the next row; Vertical
					// fills a column top to bottom and then moves one column right.
					if (++colIdx >= columnCount)
					{
						++rowIdx;
						colIdx = 0;
					}
					break;
				case Arrangement.Vertical:
					if (++rowIdx >= rowCount)
					{
						rowIdx = 0;
						++colIdx;
					}
					break;
				}
			}
		}
	}

	//=====================================
	List<Transform> GetChildren(bool hideInactive)
	{
		Transform myTransform = transform;
        List<Transform> list = new List<Transform>();
        for (int i=0;i<myTransform.childCount;i++)
        {
            Transform child = myTransform.GetChild(i);
            // With hideInactive false every child is kept; otherwise only children whose
            // GetActive() is true are kept.
            if (!hideInactive || child.GetActive())
			{
				list.Add(child);
			}
        }
        return list;
	}


	/// <summary>
	/// 表示項目数から列数を求める
	/// </summary>
	public int GetHorizontalItemCount(int numChildren=0, bool isReserved=false)
	{
		// A count of zero or less means the children are counted again with the current
		// hideInactive setting.
		if( numChildren <= 0 ){	numChildren = GetChildren(hideInactive).Count;	}
		
		int horizontalCount = 0;
		if( numChildren > 0 )
		{
			switch( arrangement )
			{
			case Arrangement.Vertical:
				// Vertical wraps into ceil(children / maxPerCount) columns; for example, 7
				// children with maxPerCount 3 give 3 columns.
				horizontalCount	= 0 < maxPerCount ? Mathf.CeilToInt((float)numChildren / (float)maxPerCount) : 1;
				break;
			default:
			case Arrangement.Horizontal:
				// With isReserved, maxPerCount is returned even when fewer children exist: 2
				// children with maxPerCount 3 give 3 columns instead of 2.
				horizontalCount	= 0 < maxPerCount && ( isReserved || maxPerCount <= numChildren) ? maxPerCount : numChildren;
				break;
			}
		}

		return horizontalCount;
	}

	//========================
	/// <summary>
	/// 表示項目数から行数を求める
	/// </summary>
	public int GetVerticalItemCount(int numChildren=0, bool isReserved=false)
	{
		if( numChildren <= 0 ){	numChildren = GetChildren(hideInactive).Count;	}
		
		int verticalCount = 0;
		if( numChildren > 0 )
		{
			switch( arrangement )
			{
			case Arrangement.Vertical:
				// Mirror of the Horizontal case in GetHorizontalItemCount, with rows and columns
				// swapped.
				verticalCount	= 0 < maxPerCount && ( isReserved || maxPerCount <= numChildren) ? maxPerCount : numChildren;
				break;
			default:
			case Arrangement.Horizontal:
				verticalCount	= 0 < maxPerCount ? Mathf.CeilToInt((float)numChildren / (float)maxPerCount) : 1;
				break;
			}
		}
		return verticalCount;
	}

	public bool IsMultiLine
	{
		// True when maxPerCount is positive, so children can wrap onto more than one line.
		get { return 0 < maxPerCount; }
	}

	//=====================================
	// Private更新
	//=====================================
	private float CalcOffsetX(float width)
	{
		switch (pivotPosition)
		{
		case PivotPosition.Top:
		case PivotPosition.Bottom:
		case PivotPosition.Center:
			// Top, Bottom and Center centre the span on the origin; the Right group puts the last
			// column at x 0.
			return -(width / 2.0f);

		case PivotPosition.TopRight:
		case PivotPosition.Right:
		case PivotPosition.BottomRight:
			return -width;

		case PivotPosition.BottomLeft:
		case PivotPosition.Left:
		case PivotPosition.TopLeft:
		default:
			return 0f;
		}
	}
	private float CalcOffsetY(float height)
	{
		switch (pivotPosition)
		{
		case PivotPosition.Left:
		case PivotPosition.Right:
		case PivotPosition.Center:
			// Rows grow downward, so a positive origin lifts the first row. Left, Right and Center
			// centre the rows, the Bottom group puts the last row at y 0, and the Top group keeps
			// the first row at 0.
			return height / 2.0f;
			
		case PivotPosition.BottomLeft:
		case PivotPosition.BottomRight:
		case PivotPosition.Bottom:
			return height; 

		default:
			return 0f;
		}
	}
}
