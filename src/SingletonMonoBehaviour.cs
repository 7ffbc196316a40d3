/*
 * Gives each subclass T one shared instance that any scene can reach. Instance finds an existing T
 * in the loaded objects, or else instantiates a Resources prefab named after the type. Awake
 * registers the first instance and marks its GameObject to survive scene loads; for later
 * duplicates it destroys their component.
 */
using System;
using UnityEngine;

/// <summary>
/// このクラスを継承すると、どの Scene からでもアクセスできて、どこにいても データを持ち運べる便利なシングルトンスクリプト
/// </summary>
public abstract class SingletonMonoBehaviour<T> : MonoBehaviour
        where T : MonoBehaviour
{
    //インスタンス化したクラスを格納
    private static T instance;

    //このクラスにインスタンスの取得(外部からの参照用)
    public static T Instance
    {
        get
        {
            //まだインスタンスがない場合
            if (instance == null)
            {
                //受け取った型で Object 上で探す
                Type type = typeof(T);
                // The lookup is lazy and cached. A destroyed Unity object compares equal to null,
                // so the search runs again once the instance is gone.
                instance = (T)FindObjectOfType(type);

                //見つからない時は生成する
                if (instance == null)
                {
                    Debug.Log(type.ToString() + " をアタッチしているGameObjectが見つかりませんでした　ResourcesフォルダのPrefabより生成します");

                    //Resourcesフォルダ内にあるPrefabから生成した時の処理
                    T obj = Instantiate(Resources.Load(type.ToString()) as GameObject).GetComponent<T>();
                    instance = obj;

                    //全シーンを通して見つからない時にエラー表示
                    if (instance == null)
                    {
                        Debug.Log("Prefabが見つかりませんでした");
                    }
                }
                //見つかった時は何もしないで返す
            }

            //シングルトン変数を返す
            return instance;
        }
    }

    protected virtual void Awake()
    {
        //不要なオブジェクトの削除(ダブりによるエラー防止)
        CheckInstance();
    }

    protected bool CheckInstance()
    {
        //生成させるクラス(this)がなければ作成し、あれば終了
        if (instance == null)
        {
            instance = this as T;
            //Scene跨ぎをさせるために追加
            DontDestroyOnLoad(gameObject);
            return true;
        }
        else if (Instance == this)
        {
            DontDestroyOnLoad(gameObject);
            return true;
        }

        //ダブり防止のために削除
        Destroy(this);
        return false;
    }
}
