/*
 * Loads sound effects by name from a text asset at Start and plays them by index, ignoring any
 * index outside the list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;


public class SoundManager : MonoBehaviour {

    // SEリストの位置（0〜2は銃、21はアイテム取得、22は被弾）
    // 敵はダメージと死亡の組が3つずつ、EDはダメージが2つ
    public enum SoundEffectType
    {
        DAMAGE = 3,
        SEI_0 = 9,
        BUNNY_0 = 15,
        ED_DAMAGE_IF_1 = 23,
    }

    public List<AudioClip> clips;	// 再生するオーディオ
    public TextAsset seList;		// SE（効果音）の一覧
    public AudioSource seSource;	// SE用AudioSource
    public AudioSource musicSource;	// BGM用AudioSoruce

	// Use this for initialization
	void Start () {
        // Each non-blank line is a Resources path appended to clips, so an index counts only
        // non-blank lines, placed after any clips already set in the inspector.
        StringReader sr = new StringReader( seList.text );	// 一行ずつ読み込む

        while(sr.Peek()>=0)		// 一行づつ読み込む
        {
            string text = sr.ReadLine ();

            if( text.Trim() == string.Empty){
                continue;
            }
            clips.Add( Resources.Load<AudioClip> (text) );
        }

        sr.Close();					// 閉じる

	}
	
	// Update is called once per frame
	void Update () {	
	}

    public void play(int index)
    {
        if (index < 0 || index >= clips.Count)  return;

        seSource.PlayOneShot(clips[index]);
    }
}
