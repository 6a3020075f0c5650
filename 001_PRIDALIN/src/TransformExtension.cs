/*
 * Finds the center of a Transform's children and moves the parent there while the children stay in
 * place. The center averages one point per direct child: a leaf's world position, or recursively
 * the center of that child's own children. CenterOnChildren detaches the cached children, moves
 * the parent, then reattaches them.
 */
using UnityEngine;

namespace PRIDALIN
{
	public static class TransformExtension
	{
		/// <summary>
		/// 获取transform和他的子对象的中心位置.
		/// 当transform只有一个子对象时,中心位置就是子对象的位置
		/// 当是多个的时候,才会有中心位置
		/// 这是一个递归的过程
		/// </summary>
		/// <param name="transform">Transform.</param>
		public static Vector3 GetCenterPositionOfAllChild(this Transform transform)
		{
			Vector3 centerPosition = Vector3.zero;
			int childCount = transform.childCount;
			int addCount = 0;

			for (int index = 0; index < childCount; index++)
			{
				Transform childTran = transform.GetChild(index);
				if (childTran.childCount == 0)
				{
					centerPosition += childTran.position;
				}
				else
				{
					centerPosition += GetCenterPositionOfAllChild(childTran);
				}

				addCount++;
			}

			if (childCount > 0)
			{
				// Each branch counts once: a leaf at x=0 plus a child with leaves at x=2 and x=4
				// gives (0+3)/2 = 1.5.
				return centerPosition/addCount;
			}
			else
			{
				return transform.position;
			}
		}

		/// <summary>
		/// 把transfrom下子对象的中心点设置为transfrom的中心点
		/// </summary>
		/// <param name="transform">Transform.</param>
		public static void CenterOnChildren(this Transform transform)
		{
			Vector3 centerPosition = GetCenterPositionOfAllChild(transform);

			// cache
			Transform[] children = new Transform[transform.childCount];
			for (int index = 0; index < transform.childCount; index++)
			{
				// Cached first because unparenting changes childCount and child indices.
				children[index] = transform.GetChild(index);
			}

			// unparent
			for (int childIndex = 0; childIndex < children.Length; childIndex++)
			{
				children[childIndex].parent = null;
			}

			transform.position = centerPosition;

			// reparent
			for (int childIndex = 0; childIndex < children.Length; childIndex++)
			{
				children[childIndex].parent = transform;
			}
		}
	}
}
