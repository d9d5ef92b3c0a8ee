/*
 * Lays out PoolElementData items on a grid and keeps PoolElementUI clones only for cells that
 * overlap the parent rect. Assigning dataList recomputes the column and row counts, then each
 * item's cell, and parks every shown clone. The layout pass then sizes this rect and finds its
 * content offset, and the first vertical pass in play mode enables culling. UpdateCullContent maps
 * the visible area to ranges of cells, binds free or new clones to the items inside it, and parks
 * clones that leave it by turning them edge-on.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Dorretra.Util
{
	public class PoolChildLayoutGroup : LayoutGroup, ILayoutSelfController
	{
		/// <summary>
		/// Raised for each new clone, before UpdateCullContent gives it an index and data.
		/// </summary>
		public delegate void OnInstantiateTemplate(PoolChildLayoutGroup poolChildLayoutGroup, PoolElementUI poolElementUI);

		public struct GridPos
		{
			public int xIndex;
			public int yIndex;

			public GridPos(int x, int y)
			{
				this.xIndex = x;
				this.yIndex = y;
			}

			/// <summary>
			/// 0 is xIndex and 1 is yIndex, the same axis numbers gridTable uses; any other value
			/// throws.
			/// </summary>
			public int this[int i]
			{
				get
				{
					switch(i)
					{
					case 0:
						{
							return this.xIndex;
						}
						
						case 1:
						{
							return this.yIndex;
						}
						
						default:
						{
							throw new IndexOutOfRangeException();
						}
					}
				}

				set
				{
					switch(i)
					{
					case 0:
						{
							this.xIndex = value;
							break;
						}

						case 1:
						{
							this.yIndex = value;
							break;
						}

						default:
						{
							throw new IndexOutOfRangeException();
						}
					}
				}
			}
		}

		public event OnInstantiateTemplate onInstantiateTemplate;

		/// <summary>
		/// Set by the first SetLayoutVertical in play mode and cleared on each dataList assignment;
		/// UpdateCullContent does nothing while it is false.
		/// </summary>
		[NonSerialized] protected bool m_isSelfRectSetup = false;

		[SerializeField] protected bool			m_CullInUpdate;

		[SerializeField] protected PoolElementUI	m_template;

		[SerializeField] protected Vector2	m_MinLayoutSize = Vector2.zero;
		[SerializeField] protected GridLayoutGroup.Corner	m_StartCorner;
		[SerializeField] protected GridLayoutGroup.Axis		m_StartAxis;
		[SerializeField] protected Vector2					m_CellSize = new Vector2(100, 100);
		[SerializeField] protected Vector2					m_Spacing = Vector2.zero;
		[SerializeField] protected GridLayoutGroup.Constraint	m_Constraint;
		[SerializeField] protected int						m_ConstraintCount = 2;

		/// <summary>
		/// Holds the column count, then the row count.
		/// </summary>
		[NonSerialized] protected int[] m_gridTable = new int[2]; //0: horizontal, 1: vertical
		[NonSerialized] protected List<PoolElementData> m_DataList = new List<PoolElementData>();
		/// <summary>
		/// Cell of each item by data index; yIndex 0 is the top row, since clones are placed
		/// downward from the top-left.
		/// </summary>
		[NonSerialized] protected GridPos[] m_DataGridPos = new GridPos[2];

		[NonSerialized] protected float[] m_contentSize = new float[2];
		/// <summary>
		/// Offset of the grid's top-left from the rect's top-left: padding plus any slack from
		/// alignment.
		/// </summary>
		[NonSerialized] protected Vector2 m_childStartOffset = Vector2.zero;

		/// <summary>
		/// Clones showing an item, keyed by data index; parked clones wait in m_freeCloneList,
		/// turned 90 degrees about Y.
		/// </summary>
		protected Dictionary<int, PoolElementUI> m_dictShownElementUI = new Dictionary<int, PoolElementUI>();
		[NonSerialized] protected List<PoolElementUI> m_freeCloneList = new List<PoolElementUI>();

		public PoolElementUI template
		{
			get
			{
				return this.m_template;
			}

			set
			{
				SetProperty(ref this.m_template, value);
			}
		}

		public Vector2 minLayoutSize
		{
			get
			{
				return m_MinLayoutSize;
			}

			set
			{
				SetProperty(ref m_MinLayoutSize, value);
			}
		}

		public GridLayoutGroup.Corner startCorner
		{
			get
			{
				return m_StartCorner;
			}

			set
			{
				SetProperty(ref m_StartCorner, value);

				// Reassigning the same list reruns the grid and cell computation and parks shown
				// clones, because cell positions depend on this setting.
				dataList = m_DataList;
			}
		}

		public GridLayoutGroup.Axis startAxis
		{
			get
			{
				return m_StartAxis;
			}

			set
			{
				SetProperty(ref m_StartAxis, value);

				dataList = m_DataList;
			}
		}

		public Vector2 cellSize
		{
			get
			{
				return m_CellSize;
			}

			set
			{
				SetProperty(ref m_CellSize, value);
			}
		}
		
		public Vector2 spacing
		{
			get
			{
				return m_Spacing;
			}

			set
			{
				SetProperty(ref m_Spacing, value);
			}
		}

		public GridLayoutGroup.Constraint constraint
		{
			get
			{
				return m_Constraint;
			}

			set
			{
				SetProperty(ref m_Constraint, value);
				dataList = m_DataList;
			}
		}

		public int constraintCount
		{
			get
			{
				return m_ConstraintCount;
			}

			set
			{
				// At least 1, so UpdateGridTable never divides by zero.
				SetProperty(ref m_ConstraintCount, Mathf.Max(1, value));
				dataList = m_DataList;
			}
		}

		public int[] gridTable
		{
			get
			{
				return m_gridTable;
			}

			protected set
			{
				// Keeps the old table when given null or any length other than two.
				if(value != null && value.Length == 2)
				{
					m_gridTable = value;
				}
			}
		}

		public GridPos[] dataGridPos
		{
			get
			{
				return m_DataGridPos;
			}
		}

		public List<PoolElementData> dataList
		{
			get
			{
				return m_DataList;
			}

			protected set
			{
				m_DataList = value;

				// Order matters: UpdateDataGridPos reads the counts that UpdateGridTable writes.
				UpdateGridTable();

				UpdateDataGridPos();

				// Indices may now name other items, so every shown clone is parked; the dictionary
				// is cleared only after the loop, not while its keys are being enumerated.
				foreach(int index in m_dictShownElementUI.Keys)
				{
					PoolElementUI poolElementUI = m_dictShownElementUI[index];
					poolElementUI.rectTransform.localEulerAngles = Vector3.up * 90f;
					m_freeCloneList.Add(poolElementUI);
				}
				m_dictShownElementUI.Clear();
				
				// Culling waits until the rebuild that SetDirty requests has resized the rect and
				// set the flag again.
				m_isSelfRectSetup = false;

				SetDirty();
			}
		}

		protected override void Awake()
		{
			base.Awake();
			if(Application.isPlaying)
			{
				if(template != null && template.transform.parent == this.transform)
				{
					// Deactivated so the template itself neither shows nor counts among the
					// layout's children; each clone is reactivated when it is made.
					template.gameObject.SetActive(false);
				}
			}
		}

		protected override void Start()
		{
			base.Start();
		}

		protected virtual void Update()
		{
			if(m_CullInUpdate)
			{
				UpdateCullContent();
			}
		}

		public virtual void SetDataList(PoolElementData[] dataArray)
		{
			List<PoolElementData> dataList = new List<PoolElementData>();
			foreach(PoolElementData ed in dataArray)
			{
				dataList.Add(ed);
			}

			this.dataList = dataList;
		}

		public virtual int GetDataCount()
		{
			return dataList.Count;
		}
		
		protected virtual void UpdateGridTable()
		{
			// A float, so the divisions round up instead of truncating. With 7 items,
			// FixedColumnCount 3 gives 3 columns and ceil(7/3) = 3 rows; Flexible with a
			// horizontal axis gives ceil(sqrt 7) = 3 columns and 3 rows.
			float dataCount = GetDataCount();
			int xCount = 1;
			int yCount = 1;
			switch(m_Constraint)
			{
			case GridLayoutGroup.Constraint.FixedColumnCount:
				{
					xCount = m_ConstraintCount;
					yCount = Mathf.CeilToInt(dataCount / xCount);
					break;
				}
				
				case GridLayoutGroup.Constraint.FixedRowCount:
				{
					yCount = m_ConstraintCount;
					xCount = Mathf.CeilToInt(dataCount / yCount);
					break;
				}
				
				default:
				{
					if(startAxis == GridLayoutGroup.Axis.Horizontal)
					{
						xCount = Mathf.CeilToInt(Mathf.Sqrt(dataCount));
						yCount = Mathf.CeilToInt(dataCount / xCount);
					}
					else
					{
						yCount = Mathf.CeilToInt(Mathf.Sqrt(dataCount));
						xCount = Mathf.CeilToInt(dataCount / yCount);
					}
					break;
				}
			}

			gridTable = new int[]{ xCount, yCount };
		}

		protected virtual void UpdateDataGridPos()
		{
			// Corners run upper left, upper right, lower left, lower right, so xCorner is 1 for
			// right corners and yCorner is 1 for lower ones.
			int xCorner = (int)startCorner % 2;
			int yCorner = (int)startCorner / 2;
			
			int dataCount = m_DataList.Count;
			m_DataGridPos = new GridPos[dataCount];
			for(int i = 0; i < dataCount; i++)
			{
				int gridX = 0, gridY = 0;
				// A horizontal axis fills rows first and a vertical one fills columns first; right
				// or lower corners then mirror the result. Example: with 3 columns, horizontal,
				// upper right, item 3 is column 0, row 1, mirrored to column 2.
				if(startAxis == GridLayoutGroup.Axis.Horizontal)
				{
					gridX = i % gridTable[0];
					gridY = i / gridTable[0];
				}
				else
				{
					gridX = i / gridTable[1];
					gridY = i % gridTable[1];
				}
				
				if(xCorner == 1)
				{
					gridX = gridTable[0] - 1 - gridX;
				}
				if(yCorner == 1)
				{
					gridY = gridTable[1] - 1 - gridY;
				}
				
				m_DataGridPos[i] = new GridPos(gridX, gridY);
			}
		}

		public virtual void UpdateCullContent()
		{
			if(!m_isSelfRectSetup || template == null)
			{
				return;
			}
			
			Rect _rect = this.rectTransform.rect;
			// The grid's left and bottom edges in local space; the bottom is the top edge minus
			// the start offset and the content height.
			float paddedX = _rect.x + m_childStartOffset.x;
			float paddedY = _rect.y + _rect.height - m_childStartOffset.y - m_contentSize[1];

			RectTransform maskRect = (RectTransform)this.transform.parent;
			Rect viewRect = maskRect.rect;
			Rect shownContentRect = new Rect(viewRect);
			// The parent's rect, shifted by this object's localPosition into local space, is taken
			// as the visible area and is then clamped to the grid.
			shownContentRect.position = new Vector2(viewRect.x - this.transform.localPosition.x, viewRect.y - this.transform.localPosition.y);

			Vector2 elementSize = this.cellSize + this.spacing;
			
			float shownContentXMin = Mathf.Max(shownContentRect.xMin, paddedX);
			float shownContentYMin = Mathf.Max(shownContentRect.yMin, paddedY);
			float shownContentXMax = Mathf.Min(shownContentRect.xMax, m_contentSize[0] + paddedX);
			float shownContentYMax = Mathf.Min(shownContentRect.yMax, m_contentSize[1] + paddedY);


			float deltaCornerPos = shownContentXMin - paddedX;
			// The 0.001 makes an edge that lies exactly on a cell boundary count toward the
			// earlier cell: with cell 100, spacing 10 and a span of 0 to 220, the columns run from
			// 0 to floor(220/110.001) = 1.
			float cornerOffset = elementSize[0] + 0.001f;
			int inXIndex = Mathf.FloorToInt(deltaCornerPos / cornerOffset);
			int outXIndex = Mathf.FloorToInt((deltaCornerPos + shownContentXMax - shownContentXMin) / cornerOffset);
			
			deltaCornerPos = shownContentYMin - paddedY;
			cornerOffset = elementSize[1] + 0.001f;
			// Rows counted up from the bottom are flipped to top-based indices, so inYIndex, taken
			// from the lower edge, is the larger one: 5 rows with the same span give rows 4 down
			// to 3.
			int inYIndex = gridTable[1] - 1 - Mathf.FloorToInt(deltaCornerPos / cornerOffset);
			int outYIndex = gridTable[1] - 1 - Mathf.FloorToInt((deltaCornerPos + shownContentYMax - shownContentYMin) / cornerOffset);

			for(int i = 0; i < dataList.Count; i++)
			{
				GridPos gridPos = dataGridPos[i];


				if(gridPos.xIndex >= inXIndex && gridPos.xIndex <= outXIndex
					&& gridPos.yIndex <= inYIndex && gridPos.yIndex >= outYIndex)
				{
					if(!m_dictShownElementUI.ContainsKey(i))
					{
						// Prefers a parked clone that last showed this index, then any parked
						// clone, and only then makes a new one.
						PoolElementUI emptyPoolElement = GetEmptyUI(i);
						if(emptyPoolElement == null)
						{
							emptyPoolElement = InstantiatePoolElement();
						}
						else
						{
							m_freeCloneList.Remove(emptyPoolElement);
						}
						
						if(emptyPoolElement == null)
						{
							continue;
						}
						
						emptyPoolElement.index = i;
						emptyPoolElement.data = dataList[i];
						// Unparks the clone and positions it from the top-left anchor set at
						// instantiation, moving right and down; setting data makes it redraw.
						emptyPoolElement.rectTransform.localEulerAngles = Vector3.zero;
						float cloneXOffset = elementSize.x * gridPos.xIndex + m_childStartOffset.x;
						float cloneYOffset = -elementSize.y * gridPos.yIndex - m_childStartOffset.y;
						emptyPoolElement.rectTransform.anchoredPosition = new Vector2(cloneXOffset, cloneYOffset);
						
						m_dictShownElementUI.Add(i, emptyPoolElement);
					}
					
				}
				else
				{
					if(m_dictShownElementUI.ContainsKey(i))
					{
						PoolElementUI poolElementUI = m_dictShownElementUI[i];
						poolElementUI.rectTransform.localEulerAngles = Vector3.up * 90f;
						m_freeCloneList.Add(poolElementUI);
						
						m_dictShownElementUI.Remove(i);
					}
				}
			}
		}
		
		protected virtual PoolElementUI GetEmptyUI(int index)
		{
			for(int i = 0; i < m_freeCloneList.Count; i++)
			{
				if(m_freeCloneList[i].index == index)
				{
					return m_freeCloneList[i];
				}
			}
			
			if(m_freeCloneList.Count > 0)
			{
				return m_freeCloneList[0];
			}
			
			return null;
		}
		
		protected virtual PoolElementUI InstantiatePoolElement()
		{
			GameObject logobj = UnityEngine.Object.Instantiate(template.gameObject);
			if(!logobj.activeSelf)
			{
				// The template may be inactive after Awake, so the clone is activated; its scale
				// is reset because SetParent keeps world scale.
				logobj.SetActive(true);
			}
			
			logobj.transform.SetParent(this.rectTransform);
			logobj.transform.localScale = Vector3.one;
			
			PoolElementUI poolElementUI = logobj.GetComponent<PoolElementUI>();

			// A top-left anchor and pivot make anchoredPosition the offset from this rect's
			// top-left corner, as UpdateCullContent expects.
			poolElementUI.rectTransform.anchorMin = Vector2.up;
			poolElementUI.rectTransform.anchorMax = Vector2.up;
			poolElementUI.rectTransform.pivot = Vector2.up;
			poolElementUI.rectTransform.sizeDelta = cellSize;

			if(onInstantiateTemplate != null)
			{
				this.onInstantiateTemplate(this, poolElementUI);
			}

			return poolElementUI;
		}

		public override void CalculateLayoutInputHorizontal()
		{
			base.CalculateLayoutInputHorizontal();
			CalculateLayoutInput(0);
		}
		
		public override void CalculateLayoutInputVertical()
		{
			CalculateLayoutInput(1);
		}
		
		protected virtual void CalculateLayoutInput(int axis)
		{
			// 3 columns of 100 with spacing 10 give 320; with 20 of horizontal padding, 340
			// becomes the preferred size and m_MinLayoutSize the minimum.
			m_contentSize[axis] = gridTable[axis] * cellSize[axis] + Mathf.Max(0, gridTable[axis] - 1) * spacing[axis];
			
			float paddingSize = axis == 0 ? padding.horizontal : padding.vertical;
			float min = paddingSize + m_contentSize[axis];
			SetLayoutInputForAxis(m_MinLayoutSize[axis], min, -1, axis);
		}

		public override void SetLayoutHorizontal()
		{
			m_Tracker.Add(this, rectTransform, DrivenTransformProperties.AnchorMax);
			
			// Equal anchors make sizeDelta the rect size, so SetSizeWithCurrentAnchors sets an
			// absolute size.
			rectTransform.anchorMax = rectTransform.anchorMin;
			
			if(Application.isPlaying)
			{
				for(int i = 0; i < rectChildren.Count; i++)
				{
					m_Tracker.Add(this, rectChildren[i], DrivenTransformProperties.Anchors
					              | DrivenTransformProperties.SizeDeltaX | DrivenTransformProperties.SizeDeltaY
					              | DrivenTransformProperties.AnchoredPositionX | DrivenTransformProperties.AnchoredPositionY);
				}
			}
			
			SetRectTransformProperties(0);
		}
	
		public override void SetLayoutVertical()
		{
			SetRectTransformProperties(1);

			// Culling needs both axes sized first; the flag is set before the call because
			// UpdateCullContent returns while it is false.
			if(Application.isPlaying && !m_isSelfRectSetup)
			{
				m_isSelfRectSetup = true;
				if(!m_CullInUpdate)
				{
					UpdateCullContent();
				}
			}
		}

		protected virtual void SetRectTransformProperties(int axis)
		{
			if(axis == 0)
			{
				m_Tracker.Add(this, rectTransform, DrivenTransformProperties.SizeDeltaX);
			}
			else
			{
				m_Tracker.Add(this, rectTransform, DrivenTransformProperties.SizeDeltaY);
			}
			
			// LayoutUtility returns at least m_MinLayoutSize; when that is larger than the padded
			// grid, GetStartOffset places the grid within the extra space according to
			// childAlignment.
			rectTransform.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, LayoutUtility.GetPreferredSize(rectTransform, axis));

			m_childStartOffset[axis] = GetStartOffset(axis, m_contentSize[axis]);
		}
	}

}
