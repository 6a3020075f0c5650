/*
 * Lets a Transform join or leave drag handling by passing each call unchanged to the shared
 * TouchDragManager.Instance singleton. All drag state and behaviour therefore live in that
 * manager, not here.
 */
using UnityEngine;

namespace PRIDALIN
{
	public static class TouchDragExtensions
	{
		/// <summary>
		/// 给transform添加拖拽响应功能
		/// 是添加,不是替换
		/// </summary>
		/// <param name="transform">Transform.</param>
		public static void AddDragListener(this Transform transform)
		{
            TouchDragManager.Instance.AddListener(transform);
		}

        /// <summary>
        /// 给transform去除拖拽响应功能
        /// </summary>
        /// <param name="transform">Transform.</param>
        public static void RemoveDragListener(this Transform transform)
        {
            TouchDragManager.Instance.RemoveListener(transform);
        }

        /// <summary>
        /// 把transform归入一个可拖动的物体组
        /// </summary>
        /// <param name="transform">Transform.</param>
        public static void AddToCurrentlyDraggingObject(this Transform transform)
        {
            TouchDragManager.Instance.AddToCurrentlyDraggingObject(transform);
        }

        /// <summary>
        /// Passes the transform to the manager method of the same name. Any difference from
        /// AddDragListener is decided in the manager.
        /// </summary>
        public static void AddListenerWithIsDraggingByDefault(this Transform transform)
        {
            TouchDragManager.Instance.AddListenerWithIsDraggingByDefault(transform);
        }
	}
}
