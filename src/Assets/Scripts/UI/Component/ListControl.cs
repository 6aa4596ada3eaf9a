/*
 * Fills a list by reusing this object's child rows and sizing the list to fit them. LoadData
 * passes a row index and a running height to an OnListLoad handler, which calls GetChild for each
 * row. LoadData then hides the unused rows and resizes and repositions the content.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The handler starts at index 0 and height 0, and it must leave index at the number of rows it
/// filled and height at their summed height.
/// </summary>
public delegate void OnListLoad(ref int childindex, ref float height);

public class ListControl : MonoBehaviour {
    public Transform GetChild(int index, string prefab) {
		Transform child;
		// A new row is always appended as the last child, so rows must be requested in order from
		// zero.
		if(index >= this.gameObject.transform.childCount) {
			var go = Resources.Load(prefab) as GameObject;
			var new_go = GameObject.Instantiate(go);
			child = new_go.transform;
			child.SetParent(this.gameObject.transform);
			child.localScale = new Vector3(1, 1, 1);
		}else {
			child = this.gameObject.transform.GetChild(index);
		}
		return child;
    }
    
    public void LoadData(OnListLoad handle) {
		var index = 0;
		float height = 0;
		Transform child = null;
        var thisrect = this.gameObject.GetComponent<RectTransform>();
        var parent_height = this.gameObject.transform.parent.GetComponent<RectTransform>().sizeDelta.y;
		handle(ref index, ref height);
		for(int childindex=index; childindex<this.gameObject.transform.childCount; ++childindex) {
			child = this.gameObject.transform.GetChild(childindex);
			child.gameObject.SetActive(false);
		}
        // The content is never shorter than its parent.
        if(parent_height > height) {
            height = parent_height;
        }
        thisrect.sizeDelta = new Vector2(thisrect.sizeDelta.x, height);
        // With centred pivots this aligns the content's top edge with the parent's top edge; a
        // parent of 600 and content of 900 give y = -150.
        this.gameObject.transform.localPosition = new Vector3(this.gameObject.transform.localPosition.x, (parent_height-height)/2, this.gameObject.transform.localPosition.z);
    }
}
