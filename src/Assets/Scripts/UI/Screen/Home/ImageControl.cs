/*
 * Cycles ShowSprites on ShowImage with a slow fade while the object is enabled. OnEnable starts
 * the LoopShow coroutine, and OnDisable stops it and clears the handle.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ImageControl : MonoBehaviour {
	// 展示图片
	public Image ShowImage;
    // 展示sprite
    public Sprite[] ShowSprites;
    private int _sprite_index;
    // 倒计时协同
    private Coroutine _show_coroutine;

	#region unity method

	private void Awake() {
        _sprite_index = 0;
        _show_coroutine = null;
    }

    private void Update() {
		
    }

    private void OnEnable() {
        // OnEnable fires on every reactivation, and each one starts a fresh loop from the first
        // sprite at alpha 0.4.
        _show_coroutine = this.StartCoroutine(LoopShow());
    }
    
    private void OnDisable() {
        if(_show_coroutine != null) {
            this.StopCoroutine(_show_coroutine);
            _show_coroutine = null;
        }
    }

    #endregion

    private IEnumerator LoopShow() {
        var start_a = 0.4f;
        // The colour persists across sprites, and each fade in or out is 30 steps of 0.01. Alpha
        // rises from 0.4 to about 0.7 over 3 seconds and falls back to 0.4 over another 3, so each
        // sprite takes about 6 seconds.
        var color = new Color(1f, 1f, 1f, start_a);
        while(true) {
            for(int index=0;index<ShowSprites.Length;++index) {
                ShowImage.sprite = ShowSprites[index];
                for(int times=0;times<30;++times) {
                    color.a = color.a + 0.01f;
                    ShowImage.color = color;
                    
                    yield return new WaitForSeconds(0.1f);
                }
                for(int times=0;times<30;++times) {
                    color.a = color.a - 0.01f;
                    ShowImage.color = color;
                    
                    yield return new WaitForSeconds(0.1f);
                }
            }
        }
    }

    private void TimeManager_OnDayChange() {
        if(_sprite_index >= ShowSprites.Length) {
            return;
        }

        ShowImage.sprite = ShowSprites[_sprite_index];
        _sprite_index = _sprite_index + 1;
        if(_sprite_index == ShowSprites.Length) {
            _sprite_index = 0;
        }
    }
}
