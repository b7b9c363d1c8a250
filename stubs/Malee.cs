// Stand-in for Malee's Reorderable List (Malee): an editor-only list drawer; at run time the array is a plain list.
using System;
using System.Collections.Generic;

namespace Malee
{
    [Serializable]
    public class ReorderableArray<T> : List<T> { }

    [AttributeUsage(AttributeTargets.Field)]
    public class ReorderableAttribute : Attribute
    {
        public string elementNameOverride;
        public string elementNameProperty;
        public bool singleLine;
        public bool sortable = true;

        public ReorderableAttribute() { }
    }
}
