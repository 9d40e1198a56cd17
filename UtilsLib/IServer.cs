/*
 * Contract for a server that starts and stops and exposes its started and valid state.
 */
namespace UtilsLib
{
	public interface IServer
    {
        bool IsStarted { get; }
        bool IsValid { get; }
        bool Start();
        bool Stop();
        void Dispose();
    }
}
