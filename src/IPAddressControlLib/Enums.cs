/*
 * Three small internal enums name an editing action, a direction and a selection mode.
 */
namespace IPAddressControlLib
{
    using System;

    internal enum Action
    {
        None,
        Trim,
        Home,
        End
    }

    internal enum Direction
    {
        Forward,
        Reverse
    }

    internal enum Selection
    {
        None,
        All
    }
}
