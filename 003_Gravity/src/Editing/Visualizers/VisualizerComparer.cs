/*
 * Orders visualizers by comparing either their Name or their Author strings, flipping the sign of
 * the result for descending order; any other sort parameter makes every pair compare as equal.
 */
using System;
using System.Collections.Generic;

using LorlaRix.GUI;

namespace Gravity
{
	public class VisualizerComparer : IComparer<IVisualizer>
	{
		private SortDirection m_eSortDirection;
		private VisualizerSortParameter m_eSortParameter;

		public VisualizerComparer()
		{

		}

		public int Compare( IVisualizer x, IVisualizer y )
		{
			switch ( m_eSortParameter )
			{
			case VisualizerSortParameter.Name:
				return x.Name.CompareTo( y.Name ) * ( m_eSortDirection == SortDirection.Ascending ? 1 : -1 );

            case VisualizerSortParameter.Author:
                return x.Author.CompareTo( y.Author ) * ( m_eSortDirection == SortDirection.Ascending ? 1 : -1 );
            }

			return 0;
		}
	}
}
