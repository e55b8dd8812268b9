/*
 * Callback signature for activating a menu item, with its index and tag.
 */
using System;

namespace Gravity
{
    public delegate void MenuItemActivatedHandler(int nIndex, Object oTag);
}
