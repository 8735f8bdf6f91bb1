/*
 * Moves a Graphic in two phases driven by a coroutine. In the appear phase, progress from 0 to 1
 * is reported to onAppear over appearTime. In the move phase, the item follows curve.move between
 * the start and end points and is lifted by a parabolic arc. Afterwards onCompleted runs, an
 * optional holder is yielded, and onFree hands the item back. Curves are looked up by name in the
 * serialized list, with a built-in default.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Effects
{
	public class FlyingItemsAnimator : SingletonMonoBehaviour<FlyingItemsAnimator>
	{
		[Serializable]
		public class Curve
		{
			public string name;
			public float appearTime = 0.15f;
			public float moveTime = 0.6f;
			public float arcHeight = 100f;
			public AnimationCurve move = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		}

		[SerializeField]
		private List<Curve> _curves = new List<Curve>();

		/// <summary>
		/// Used when no serialized curve has the requested name: 0.15 s appear, 0.6 s move, arc
		/// 100, linear easing.
		/// </summary>
		private readonly Curve _defaultCurve = new Curve();

		public void Animate(string curveType, Graphic item, RectTransform begin, RectTransform end, Action<float> onAppear, Action<Graphic> onFree, Action<float> onMove, Action onCompleted, WaitCallback holder = null)
		{
			// The lambdas read the rect positions every frame, so the flight follows the rects if
			// they move during the animation.
			StartCoroutine(Fly(GetCurve(curveType), item, () => begin.position, () => end.position, onAppear, onFree, onMove, onCompleted, holder));
		}

		public void Animate(string curveType, Graphic item, Vector3 begin, Vector3 end, Action<float> onAppear, Action<Graphic> onFree, Action<float> onMove, Action onCompleted, WaitCallback holder = null)
		{
			// This overload captures fixed points, so the path does not change once the flight
			// starts.
			StartCoroutine(Fly(GetCurve(curveType), item, () => begin, () => end, onAppear, onFree, onMove, onCompleted, holder));
		}

		public void Reset()
		{
			// Stops every running flight. A stopped flight never reaches onCompleted or onFree,
			// and its item stays where it was.
			StopAllCoroutines();
		}

		public void Clear()
		{
			Reset();
		}

		private Curve GetCurve(string curveType)
		{
			// Returns the first curve with a matching name; if there is none, it returns the
			// default curve.
			Curve curve = _curves.Find(x => x.name == curveType);
			return curve ?? _defaultCurve;
		}

		private IEnumerator Fly(Curve curve, Graphic item, Func<Vector3> begin, Func<Vector3> end, Action<float> onAppear, Action<Graphic> onFree, Action<float> onMove, Action onCompleted, WaitCallback holder)
		{
			item.transform.position = begin();
			// If appearTime is 0 the loop body never runs, so the division cannot fail and
			// onAppear receives only the final 1.
			for (float time = 0f; time < curve.appearTime; time += Time.deltaTime)
			{
				if (onAppear != null)
				{
					onAppear(time / curve.appearTime);
				}
				yield return null;
			}
			if (onAppear != null)
			{
				// Makes sure onAppear sees exactly 1, since the loop stops on a frame before time
				// reaches appearTime.
				onAppear(1f);
			}

			for (float time = 0f; time < curve.moveTime; time += Time.deltaTime)
			{
				float t = time / curve.moveTime;
				Vector3 position = Vector3.Lerp(begin(), end(), curve.move.Evaluate(t));
				// 4t(1-t) is 0 at both ends and 1 at t = 0.5. With arcHeight 100, the item is
				// raised 100 units at mid-flight and 75 units at t = 0.25.
				position.y += curve.arcHeight * 4f * t * (1f - t);
				item.transform.position = position;
				if (onMove != null)
				{
					onMove(t);
				}
				yield return null;
			}
			// Snaps to the exact end point, because the last loop step stops short of t = 1.
			item.transform.position = end();
			if (onMove != null)
			{
				onMove(1f);
			}
			if (onCompleted != null)
			{
				onCompleted();
			}

			if (holder != null)
			{
				// The holder is yielded before onFree, so the item is released only after the
				// coroutine resumes past it.
				yield return holder;
			}
			if (onFree != null)
			{
				onFree(item);
			}
		}
	}
}
