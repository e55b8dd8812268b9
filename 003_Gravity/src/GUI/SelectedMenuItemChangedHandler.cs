/*
 * Callback signature for a change of menu selection, with the item's index and tag.
 */
using System;

namespace Gravity
{
    public delegate void SelectedMenuItemChangedHandler(int nIndex, Object oTag);
}
