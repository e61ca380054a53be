/*
 * Holds label settings for chart categories, with a choice to show all labels or only the first.
 * Its Assign delegate attaches these settings to a chart's CategoryLabels slot, or detaches them.
 */
using System;
using UnityEngine;

namespace ChartAndGraph
{
    [Serializable]
    public class CategoryLabels : AlignedItemLabels
    {

        [Tooltip("Determines which labels are visible")]
        [SerializeField]
        private ChartCategoryLabelOptions visibleLabels;
        public enum ChartCategoryLabelOptions
        {
            All,
            FirstOnly
        }
        public ChartCategoryLabelOptions VisibleLabels
        {
            get{ return visibleLabels; }
            set
            {
                visibleLabels = value;
                // The change notification is raised after the new value is stored, so handlers
                // read the updated visibility.
                RaiseOnChanged();
            }
        }
        protected override Action<IInternalUse,bool> Assign
        {
            get
            {
                return delegate (IInternalUse x,bool clear)
                {
                    // Clearing only nulls the slot when the chart still points at this object, so
                    // it never removes labels that another instance has attached.
                    if (clear)
                    {
                        if (x.CategoryLabels == this)
                        {
                            x.CategoryLabels = null;
                        }
                    } else
                    { 
                        if (x.CategoryLabels != this)
                        {
                            x.CategoryLabels = this;
                        }
                    }
                };
            }
        }
    }
}
