// Stand-in for the Opencoding console controller component: opens and closes the console.
using Opencoding.Console;
using UnityEngine;

namespace Opencoding.CommandHandlerSystem
{
    public class DebugConsoleController : MonoBehaviour
    {
        public void ChangeState()
        {
            DebugConsole.IsVisible = !DebugConsole.IsVisible;
        }
    }
}
