/*
 * Serializable pairing of an AudioClip, volume and name with an AudioSource.
 */
using UnityEngine;

[System.Serializable]
public class Sound
{
    public AudioClip clip; //オーディオクリップ
    public float volume; //音量
    public string audioName;

    public AudioSource source; //オーディオクリップが割り当てられたゲームオブジェクトのコンポーネント
}
