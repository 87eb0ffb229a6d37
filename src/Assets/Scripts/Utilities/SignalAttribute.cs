using System;

// marks a method that a Signal (a button, an animation event) calls by name
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Field)]
public class SignalAttribute : Attribute
{
}
