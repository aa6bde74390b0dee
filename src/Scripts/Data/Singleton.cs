/*
 * Generic base for scene singletons. Instance caches the first object of type T found in the
 * scene, which may be null. Awake destroys the whole GameObject of any other copy, keeps the
 * survivor across scene loads when Persistent is set, then calls the Setup hook.
 */
using UnityEngine;

namespace Belravio
{
	public class Singleton<T> : MonoBehaviour
		where T : MonoBehaviour
	{
		//! Persistent は子クラスでしか定義しないこととする。
		public bool Persistent;
		protected static T instance;

		public static T Instance
		{
			get
			{
				if(null == instance) {
					instance = (T)FindObjectOfType(typeof(T));

					if(null == instance) {
						//! DontDestoryが必要な場合は, Awakeにてセットする。
						//! 確実にインスタンスが必要な場合は, Awakeにてセットした後に, 他のクラスでインスタンスを参照する。
					}
				}

				return instance;
			}
		}

		protected void Awake()
		{
			//! 複数配置されていたらDestroyする。
			if(this != Instance) {
				Destroy(this.gameObject);

				return;
			}

			if(Persistent) {
				DontDestroyOnLoad(this.gameObject);
			}

			this.Setup();
		}

		protected virtual void Setup()
		{
		}
	}
}
