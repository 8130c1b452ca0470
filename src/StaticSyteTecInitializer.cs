/*
 * Marker attribute; the BridgeFactory static constructor runs the class constructor of the types
 * it marks.
 */
using System;

namespace Belledex
{
    internal class StaticSyteTecInitializer : Attribute { }
}
