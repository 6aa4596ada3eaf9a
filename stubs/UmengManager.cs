// Stand-in for the Umeng analytics SDK component, which cannot run here: an empty component.
public class UmengManager : UnityEngine.MonoBehaviour { }
