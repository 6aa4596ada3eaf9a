using UnityEngine;
using UnityEngine.UI;

public delegate void OnListLoad(ref int index, ref float height);
