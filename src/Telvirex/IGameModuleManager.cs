/*
 * Contract for a registry of game modules keyed by name, with typed lookup and removal one at a
 * time or all at once.
 */
namespace Telvirex
{
    /// <summary>
    /// Holds the game modules by name.
    /// </summary>
    public interface IGameModuleManager
    {
        bool AddModule(IGameModule module);
        void RemoveModule(string name);
        void RemoveAllModules();
        IGameModule FindModule(string name);
        T FindModule<T>(string name) where T : class, IGameModule;
        bool HasModule(string name);
        int ModuleCount { get; }
    }
}
