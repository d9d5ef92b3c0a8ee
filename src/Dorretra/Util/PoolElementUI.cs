/*
 * Base view for one pooled cell. The layout group assigns its index and data, and it redraws
 * through UpdateDisplayContent when data is assigned, at Start, and whenever its bound item raises
 * onUpdateData.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dorretra.Util
{
	public class PoolElementUI : MonoBehaviour 
	{
		public int index = 0;

		private PoolElementData _data;
		public PoolElementData data
		{
			get
			{
				return _data;
			}
			
			set
			{
				// Moves the subscription from the old item to the new one, so a recycled clone
				// stops reacting to its previous item; it redraws even when the new value is null.
				if(_data != null)
				{
					_data.onUpdateData -= this.OnDataUpdate;
				}

				_data = value;
				if(_data != null)
				{
					_data.onUpdateData += this.OnDataUpdate;
				}
				
				UpdateDisplayContent();
			}
		}

		public RectTransform rectTransform
		{
			get
			{
				return (RectTransform)this.transform;
			}
		}


		protected virtual void Awake()
		{
			if(_data != null)
			{
				// Removing before adding leaves a single subscription even if one already exists.
				_data.onUpdateData -= this.OnDataUpdate;
				_data.onUpdateData += this.OnDataUpdate;
			}
		}

		protected virtual void Start()
		{
			UpdateDisplayContent();
		}

		protected virtual void Update()
		{

		}

		protected virtual void OnDestroy()
		{
			if(_data != null)
			{
				_data.onUpdateData -= this.OnDataUpdate;
			}
		}

		protected virtual void OnDataUpdate(PoolElementData elementData)
		{
			if(elementData == data)
			{
				UpdateDisplayContent();
			}
		}

		public virtual Rect GetElementRect()
		{
			return this.rectTransform.rect;
		}

		public virtual void UpdateDisplayContent()
		{

		}
	}
}
