/*
 * Contract for a game mode: enter, exit, update, victory, fail, stop, continue and resurgence
 * hooks.
 */
namespace DalviRia
{
    public interface IGame
    {
        void Enter();
        void Exit();
        void Update();
        void Victory();
        void Fail();
        void Stop();
        void Continue(object obj);
        void Resurgence();
    }
}
