/*
 * Orders widgets by ascending RenderMode, returning -1, 1 or 0, so sorting a widget list puts
 * lower render modes first and leaves equal modes comparing as 0.
 */
using System.Collections.Generic;

namespace Gravity.Editing.Widgets
{
    public class IWidgetComparer : IComparer<IWidget>
    {
        public int Compare( IWidget x, IWidget y )
        {
            if ( x.RenderMode < y.RenderMode )
            {
                return -1;
            }

            if ( x.RenderMode > y.RenderMode )
            {
                return 1;
            }

            return 0;
        }
    }
}
