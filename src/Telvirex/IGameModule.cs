namespace Telvirex
{
    /// <summary>
    /// A game module that PokerClient runs every frame once the game is running.
    /// </summary>
    public interface IGameModule
    {
        string Name { get; }
        bool Initialize(IGameModuleManager owner);
        void OnRelease();
        void OnUpdate(float deltaTime, float uncaleTime);
    }
}
