/*
 * Holds label settings for chart groups with an alignment option. Its Assign delegate attaches
 * this object to a chart's GroupLabels slot, and detaches it only while it is still attached.
 */
using System;
using UnityEngine;
namespace ChartAndGraph
{
	[System.Serializable]
	public class GroupLabels : ItemLabelsBase
	{
		[Tooltip ("Detemines the alignment of the group labels")]
        [SerializeField]
        private ChartAndGraph.GroupLabelAlignment alignment;
		public ChartAndGraph.GroupLabelAlignment Alignment
		{
            get { return alignment; }
            // Raises the update notification, not the change notification that category labels
            // use.
            set { alignment = value; RaiseOnUpdate(); }
		}
		protected override Action<IInternalUse, bool> Assign
		{
			get
			{
				return delegate (IInternalUse x, bool clear)
				{
					if (clear)
					{
						if (x.GroupLabels == this)
						{
							x.GroupLabels = null;
						}
					}
					else
					{
						if (x.GroupLabels != this)
						{
							x.GroupLabels = this;
						}
					}
				};
			}
		}
	}
}
