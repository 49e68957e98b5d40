/*
 * Empty attribute that may be placed on assemblies, classes and methods.
 */
using System;

[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Method)]
internal sealed class MarkerAttribute : Attribute
{
}
