using UnityEngine;
using System.Collections.Generic;

namespace frame8.ScrollRectItemsAdapter.MainExample
{
	/// <summary>
	/// Shows and hides a range of children of <see cref="realParent"/> as if they were children of this object.
	/// </summary>
	public class ObjectsVirtualParent : MonoBehaviour
	{
		public GameObject realParent;
		public int startIndex, count;

		/// <summary>
		/// The virtual list of children. If empty on OnEnable, it is filled with the children of realParent
		/// from startIndex to startIndex + count - 1.
		/// </summary>
		public GameObject[] virtualChildren;

		void OnEnable()
		{
			// The list is built only when the inspector left it empty, and only once; later
			// enables reuse it. startIndex + count must not exceed realParent's child count, or
			// GetChild throws.
			if (virtualChildren.Length == 0)
			{
				List<GameObject> virtualChildrenList = new List<GameObject>();
				for (int i = startIndex; i < startIndex + count; i++)
					virtualChildrenList.Add(realParent.transform.GetChild(i).gameObject);
				virtualChildren = virtualChildrenList.ToArray();
			}
			foreach (var child in virtualChildren) 
				child.SetActive(true);
		}

		void OnDisable()
		{
			// Hides the same objects shown in OnEnable, so the range appears and disappears
			// together with this object.
			foreach (var child in virtualChildren) 
				child.SetActive(false);
		}
	}
}
