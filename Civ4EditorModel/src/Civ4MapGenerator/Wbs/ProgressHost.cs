/*
 * Delegate type for callbacks taking two integers and a message.
 */
namespace Civ4MapGenerator.Wbs
{
    public delegate void ProgressHost(int current, int total, string message);

}
