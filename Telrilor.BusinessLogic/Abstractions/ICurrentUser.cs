namespace Telrilor.BusinessLogic.Abstractions
{
    /// <summary>Utilisateur au nom duquel un service écrit (user_create, audit…).</summary>
    public interface ICurrentUser
    {
        string Name { get; }
        bool IsInRole(string role);
    }
}
