/*
 * Each frame, fits this UI mask hole over a world object's 2D collider, as seen by the main
 * camera: the hole is centred on the collider's transform and sized to the screen span of its
 * bounds, converted into canvas units.
 */
using UnityEngine;

namespace PrivaNia.ImmersiveStage.Tutorial
{
    public class TutorialMaskHoleResizerCol : MonoBehaviour
    {
        [SerializeField]
        private Transform target;

        private Collider2D targetCollider;
        private RectTransform rectTransform;
        private Camera cam;
        private RectTransform canvasRectTransform;

        private void Awake()
        {
            cam = Camera.main;
            rectTransform = transform as RectTransform;
            Canvas[] canvases = GetComponentsInParent<Canvas>();
            // GetComponentsInParent lists canvases from this object upward, so the last one is the
            // outermost; its scale turns screen pixels into canvas units.
            Canvas canvas = canvases[canvases.Length - 1];
            canvasRectTransform = canvas.GetComponent<RectTransform>();
        }

        private void Update()
        {
            targetCollider = target.GetComponentInChildren<Collider2D>(); // In case the target changes shape after instantiation

            if (rectTransform && targetCollider)
            {
                rectTransform.position = RectTransformUtility.WorldToScreenPoint(cam, targetCollider.transform.position);
                Vector3 min = RectTransformUtility.WorldToScreenPoint(cam, targetCollider.bounds.min);
                Vector3 max = RectTransformUtility.WorldToScreenPoint(cam, targetCollider.bounds.max);
                // For example, bounds spanning 300×150 screen pixels on a canvas scaled 1.5 give a
                // sizeDelta of 200×100; only localScale.x is used, for both axes.
                Vector3 size = max - min;

                //No sé lo que es, pero en canvas con escala 0 me petaba, y así no me salían errores de consola
                if (canvasRectTransform.localScale.x > 0)
                    rectTransform.sizeDelta = size / canvasRectTransform.localScale.x;
            }
        }
    }
}
