//Unity エンジンの代わり(stand-in)。このプロジェクトのコードが呼ぶ分だけ
using System;

namespace UnityEngine
{
    public class MonoBehaviour
    {
    }

    public class GameObject
    {
        /// <summary>
        /// False at first; new Unity GameObjects start active.
        /// </summary>
        public bool activeSelf { get; private set; }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }
    }

    //送るはずの GET をコンソールに書く。ショップサーバーは無いので何も送らない
    public class WWW
    {
        public string url;

        public WWW(string url)
        {
            this.url = url;
            Console.WriteLine("WWW GET " + url);
        }
    }
}
