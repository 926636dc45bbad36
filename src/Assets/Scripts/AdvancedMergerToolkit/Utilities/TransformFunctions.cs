/*
 * Extension helpers for Transform: one reparents a transform and resets its local position and
 * rotation, and the other walks a hierarchy breadth-first, applying a function to each reached
 * transform while a predicate decides which children to enter.
 */
using UnityEngine;
using System.Collections.Generic;

namespace AdvancedMergerToolkit {
	public static class TransformFunctions
	{

		public static void SetCleanParent(this Transform transform, Transform targetParent) {
			// Local scale is left as it is; only position and rotation are reset after
			// reparenting.
			transform.SetParent (targetParent);
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
		}

		public delegate bool CheckCanDoTransform<T>(Transform transform, T obj);
		public delegate void DoFunctionOnTransform<K>(Transform transform, K obj);

		/// <summary>
		/// The starting transform is always processed without the check; a child that fails the
		/// check is skipped together with its whole subtree.
		/// </summary>
		public static void DoFunctionOnAllChildren<T, K>(this Transform transform, CheckCanDoTransform<T> checkCanDoTransform, T checkObj, DoFunctionOnTransform<K> doFunction, K doObj) {
			Queue<Transform> queue = new Queue<Transform>();
			queue.Enqueue (transform);
			while (queue.Count > 0) {
				Transform currentTransform = queue.Dequeue ();
				doFunction (currentTransform, doObj);
				for (int index = 0; index < currentTransform.childCount; index ++) {
					Transform t = currentTransform.GetChild (index);
					if (checkCanDoTransform (t, checkObj)) {
						queue.Enqueue (t);
					}
				}
			}
		}


	}
}
