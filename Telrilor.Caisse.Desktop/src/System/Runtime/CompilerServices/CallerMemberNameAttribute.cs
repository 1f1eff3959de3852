namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Présent dans mscorlib .NET 4.5+, absent du runtime 4.0 : redéclaré pour
    /// permettre l'usage de [CallerMemberName] avec le compilateur C# 5.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
    internal sealed class CallerMemberNameAttribute : Attribute
    {
    }
}
