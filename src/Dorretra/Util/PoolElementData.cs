/*
 * Base item for the pooled grid: subclasses call UpdateData to raise onUpdateData, and any
 * PoolElementUI bound to the item handles that by redrawing.
 */
using UnityEngine;

namespace Dorretra.Util
{
	[System.Serializable]
	public class PoolElementData
	{
		public delegate void OnUpdateData(PoolElementData data);
		public event OnUpdateData onUpdateData;

		public PoolElementData()
		{
			onUpdateData = null;
		}

		protected void UpdateData()
		{
			if(onUpdateData != null)
			{
				onUpdateData(this);
			}
		}

		public override string ToString()
		{
			return string.Format("[PoolElementData]{0}", base.GetType().ToString());
		}
	}
}
