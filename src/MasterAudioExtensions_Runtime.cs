/*
 * Sits on the "MasterAudio" object and applies the options' volumes to its buses: the sound
 * effects volume to the SFX bus and the music volume to the BGM bus.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class MasterAudioExtensions_Runtime : MonoBehaviour
{
    public string sfxBus_name = "SFX";
    public string bgmBus_name = "BGM";

    public void ApplyVolumeOptionsPreferences(float sfxVolume, float bgmVolume)
    {
        MasterAudio.SetBusVolumeByName(sfxBus_name, sfxVolume);
        MasterAudio.SetBusVolumeByName(bgmBus_name, bgmVolume);
    }
}
