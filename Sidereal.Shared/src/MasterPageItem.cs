/*
 * Menu entry data: the text and icon to show, and the page type to open.
 */
using System;

namespace Sidereal.Shared
{
    public class MasterPageItem
    {
        public string Title { get; set; }

        public string IconSource { get; set; }

        public Type TargetType { get; set; }
    }
}
