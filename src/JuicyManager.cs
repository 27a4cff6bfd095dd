using NordeTix.Utils;
using UnityEngine;

namespace NordeTix.Logic
{
    /// <summary>
    /// The base of the game's managers: JuicyManager&lt;T&gt;.Instance is the scene's T.
    /// </summary>
    public class JuicyManager<T> : MonoSingleton<T> where T : MonoBehaviour
    {
    }
}
