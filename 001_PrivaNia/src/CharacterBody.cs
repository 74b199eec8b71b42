/*
 * Holds the sprite renderers, joint transforms and colour replacers of a paper-doll character and
 * applies appearance changes to them. Head and skin changes are pushed into ReplaceSpriteColors
 * components as masks and tints. The face follows the head through a JointFollower whose offset is
 * set with each head. The two bounds methods measure the character, either all child sprites or
 * the head alone. Each passes four world-space corner points, the parent canvas and the main
 * camera to CustomRectTransformUtility and returns the size of the rectangle it gives back.
 */
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace PrivaNia {
    public class CharacterBody : MonoBehaviour {
        [Header("Renderers")]
        [SerializeField]
        private SpriteRenderer face;

        [SerializeField]
        private SpriteRenderer head;

        [SerializeField]
        private List<SpriteRenderer> torsoParts = new List<SpriteRenderer>();

        [SerializeField]
        private List<SpriteRenderer> arms = new List<SpriteRenderer>();

        [SerializeField]
        private List<SpriteRenderer> legs = new List<SpriteRenderer>();

        public SpriteRenderer Head { get => head; set => head = value; }
        public SpriteRenderer Face { get => face; set => face = value; }
        public List<SpriteRenderer> TorsoParts => torsoParts;
        public List<SpriteRenderer> Arms => arms;
        public List<SpriteRenderer> Legs => legs;

        [Header("Character Joints")]
        [SerializeField]
        private Transform headJoint;

        [SerializeField]
        private Transform rightHandJoint;

        [SerializeField]
        private Transform rightHandTarget;

        [SerializeField]
        private Transform leftHandJoint;

        [SerializeField]
        private Transform leftHandTarget;

        [SerializeField]
        private Transform rightFootJoint;

        [SerializeField]
        private Transform rightFootTarget;

        [SerializeField]
        private Transform leftFootJoint;

        [SerializeField]
        private Transform leftFootTarget;

        public Transform HeadJoint { get => headJoint; set => headJoint = value; }
        public Transform RightHandJoint { get => rightHandJoint; set => rightHandJoint = value; }
        public Transform RightHandTarget { get => rightHandTarget; set => rightHandTarget = value; }
        public Transform LeftHandJoint { get => leftHandJoint; set => leftHandJoint = value; }
        public Transform LeftHandTarget { get => leftHandTarget; set => leftHandTarget = value; }
        public Transform RightFootJoint { get => rightFootJoint; set => rightFootJoint = value; }
        public Transform RightFootTarget { get => rightFootTarget; set => rightFootTarget = value; }
        public Transform LeftFootJoint { get => leftFootJoint; set => leftFootJoint = value; }
        public Transform LeftFootTarget { get => leftFootTarget; set => leftFootTarget = value; }

        [Header("Other References")]
        [SerializeField]
        private JointFollower headFollowerForFace;

        [SerializeField]
        private ReplaceSpriteColors headColorReplacer;

        [SerializeField]
        private List<ReplaceSpriteColors> bodyPartsColorReplacers = new List<ReplaceSpriteColors>();

        public JointFollower HeadFollowerForFace { get => headFollowerForFace; set => headFollowerForFace = value; }
        public ReplaceSpriteColors HeadColorReplacer { get => headColorReplacer; set => headColorReplacer = value; }
        public List<ReplaceSpriteColors> BodyPartsColorReplacers => bodyPartsColorReplacers;

        /// <summary>
        /// Every body-part replacer gets the same mask sprite; null entries in the list are
        /// skipped.
        /// </summary>
        public void SetBodyMasks(Sprite mask) {
            for (int i = 0; i < bodyPartsColorReplacers.Count; i++) {
                if (bodyPartsColorReplacers[i]) {
                    bodyPartsColorReplacers[i].SetMask(mask);
                }
            }
        }

        public void ChangeFace(Sprite faceSprite) {
            if (face) {
                face.sprite = faceSprite;
            }
        }

        /// <summary>
        /// head is used without a null check, so it must be assigned; the face follower and the
        /// head colour replacer are optional and skipped when missing.
        /// </summary>
        public void ChangeHead(Sprite headSprite, Sprite headMask, Color skinColor, Color hairColor,
            Vector2 offsetForFace) {
            head.sprite = headSprite;
            if (headFollowerForFace) {
                headFollowerForFace.Offset = offsetForFace;
            }

            if (headColorReplacer) {
                headColorReplacer.SetMask(headMask);
                headColorReplacer.ReplaceColors(skinColor, hairColor);
            }
        }

        /// <summary>
        /// Hair is passed as null so ReplaceColors leaves each hair tint as it was; only the skin
        /// tint changes, on the head and on every body part.
        /// </summary>
        public void ChangeSkinColor(Color skinColor) {
            if (headColorReplacer) {
                headColorReplacer.ReplaceColors(skinColor, null);
            }

            for (int i = 0; i < bodyPartsColorReplacers.Count; i++) {
                if (bodyPartsColorReplacers[i]) {
                    bodyPartsColorReplacers[i].ReplaceColors(skinColor, null);
                }
            }
        }

        /// <summary>
        /// A Canvas must exist among the parents, and its transform is used as a RectTransform for
        /// the conversion.
        /// </summary>
        public Vector2 GetFullBoundsSize() {
            RectTransform canvasRect = GetComponentInParent<Canvas>().transform as RectTransform;
            // This also finds renderers that are not in the lists above, including one on this
            // object itself; inactive children are left out.
            SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>();
            // The extremes start at the opposite limits so the first renderer's bounds replace
            // them; if no renderer is found they stay at those limits.
            float minX = float.MaxValue;
            float minY = float.MaxValue;
            float maxX = float.MinValue;
            float maxY = float.MinValue;
            // The bounds are merged into one box; for renderers spanning x from -1 to 0.5 and from
            // -0.2 to 1.3, minX ends as -1 and maxX as 1.3.
            for (int i = 0; i < renderers.Length; i++) {
                if (renderers[i].bounds.min.x < minX) {
                    minX = renderers[i].bounds.min.x;
                }

                if (renderers[i].bounds.min.y < minY) {
                    minY = renderers[i].bounds.min.y;
                }

                if (renderers[i].bounds.max.x > maxX) {
                    maxX = renderers[i].bounds.max.x;
                }

                if (renderers[i].bounds.max.y > maxY) {
                    maxY = renderers[i].bounds.max.y;
                }
            }

            // These are the corners of the merged box in world space: bottom-left, top-left,
            // top-right, bottom-right, with z flattened to 0.
            var positions = new Vector3[] {
                new Vector3(minX, minY, 0),
                new Vector3(minX, maxY, 0),
                new Vector3(maxX, maxY, 0),
                new Vector3(maxX, minY, 0)
            };

            Rect rect = CustomRectTransformUtility.GetScreenSpaceCameraRect(positions, canvasRect, Camera.main);

            return rect.size;
        }

        /// <summary>
        /// This is the same measurement as GetFullBoundsSize but taken from the head renderer's
        /// bounds alone.
        /// </summary>
        public Vector2 GetHeadBoundsSize() {
            RectTransform canvasRect = GetComponentInParent<Canvas>().transform as RectTransform;
            var positions = new Vector3[] {
                new Vector3(head.bounds.min.x, head.bounds.min.y, 0),
                new Vector3(head.bounds.min.x, head.bounds.max.y, 0),
                new Vector3(head.bounds.max.x, head.bounds.max.y, 0),
                new Vector3(head.bounds.max.x, head.bounds.min.y, 0)
            };

            Rect rect = CustomRectTransformUtility.GetScreenSpaceCameraRect(positions, canvasRect, Camera.main);

            return rect.size;
        }
    }
}
