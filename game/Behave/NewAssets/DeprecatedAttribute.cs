/*
 * Marker attribute without data; its presence alone carries meaning, as on Decorator.
 */
using System;

namespace Behave.NewAssets
{
    internal class DeprecatedAttribute : Attribute
    {
        public DeprecatedAttribute() { }
    }
}
