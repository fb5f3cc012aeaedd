/*
 * Keeps a shadow pinned at a fixed world height beneath its entity while the entity is not moving
 * sideways. It can also scale the shadow by how far a followed transform has moved vertically from
 * a recorded baseline. Start finds the owning EntityController and captures the initial height,
 * baseline and scale. LateUpdate re-pins the height each frame, and on the first frame after
 * sideways movement ends it re-captures both the height and the baseline. FixedHeight may be set
 * before Start to override the captured height.
 */
using UnityEngine;

public class Shadow : MonoBehaviour
{
    float fixedHeight;
    bool fixedHeightSet;
    bool wasMovingSides;
    EntityController entity;

    [SerializeField]
    FollowingConfiguration followingConfiguration;

    [System.Serializable]
    public class FollowingConfiguration
    {
        [SerializeField]
        Transform followingTransform;
        [SerializeField]
        Vector2 minMaxScale;
        [SerializeField]
        float maxDistance = 2;
        [SerializeField]
        float followingTransformLocalStartingPos;
        float followingTransformStartingPos;
        Vector2 startingScale;
        public Transform FollowingTransform
        {
            get
            {
                return followingTransform;
            }
        }
        public Vector2 MinMaxScale
        {
            get
            {
                return minMaxScale;
            }
        }
        public float MaxDistance
        {
            get
            {
                return maxDistance;
            }
        }
        public float FollowingTransformLocalStartingPos
        {
            get
            {
                return followingTransformLocalStartingPos;
            }
        }
        public float FollowingTransformStartingPos
        {
            get
            {
                return followingTransformStartingPos;
            }
            set
            {
                followingTransformStartingPos = value;
            }
        }
        public Vector2 StartingScale
        {
            get
            {
                return startingScale;
            }
            set
            {
                startingScale = value;
            }
        }
    }
    Transform FollowingTransform
    {
        get
        {
            return followingConfiguration.FollowingTransform;
        }
    }
    Vector2 MinMaxScale
    {
        get
        {
            return followingConfiguration.MinMaxScale;
        }
    }

    float MaxDistance
    {
        get
        {
            return followingConfiguration.MaxDistance;
        }
    }
    float FollowingTransformLocalStartingPos
    {
        get
        {
            return followingConfiguration.FollowingTransformLocalStartingPos;
        }
    }
    float FollowingTransformStartingPos
    {
        get
        {
            return followingConfiguration.FollowingTransformStartingPos;
        }
        set
        {
            followingConfiguration.FollowingTransformStartingPos = value;
        }
    }
    Vector2 StartingScale
    {
        get
        {
            return followingConfiguration.StartingScale;
        }
        set
        {
            followingConfiguration.StartingScale = value;
        }
    }

    public float FixedHeight
    {
        get
        {
            return fixedHeight;
        }
        set
        {
            // Setting the height also marks it as set, which stops Start from replacing it with
            // the current y.
            fixedHeight = value;
            fixedHeightSet = true;
        }
    }
    public float OffsetY { get; set; }

    public bool StopUpdatingPosition { get; set; }

    // Start is called before the first frame update
    void Start()
    {
        entity = GetComponentInParent<EntityController>();
        if (entity == null)
        {
            entity = transform.parent.GetComponentInParent<EntityController>();
        }
        if (!fixedHeightSet)
        {
            FixedHeight = transform.position.y;
        }
        OffsetY = transform.localPosition.y;
        if (FollowingTransform != null)
        {
            StartingScale = transform.localScale;
            // The followed transform is placed at the shadow's local x and z with the configured
            // local y, and its resulting world y becomes the zero point for scaling.
            FollowingTransform.localPosition = new Vector3(transform.localPosition.x, FollowingTransformLocalStartingPos, transform.localPosition.z);
            FollowingTransformStartingPos = FollowingTransform.position.y;
        }
    }

    void LateUpdate()
    {
        if (!entity.MovingSides && !StopUpdatingPosition)
        {
            // On the first frame after sideways movement stops, the shadow's current y becomes the
            // new pinned height and the baseline is reset. This keeps the shadow where the
            // movement left it instead of snapping it back.
            if (wasMovingSides)
            {
                FixedHeight = transform.position.y;
                if (FollowingTransform != null)
                {
                    FollowingTransform.localPosition = new Vector3(transform.localPosition.x, FollowingTransformLocalStartingPos, transform.localPosition.z);
                    FollowingTransformStartingPos = FollowingTransform.position.y;
                }
            }
            transform.position = new Vector3(transform.position.x, fixedHeight, transform.position.z);

        }
        // Recorded every frame, including frames where updates are stopped, so the transition
        // check above always compares against the previous frame.
        wasMovingSides = entity.MovingSides;
        if (FollowingTransform != null)
        {
            // The offset is divided by MaxDistance, clamped to MinMaxScale, then added to 1 as a
            // scale factor. With MaxDistance 2 and MinMaxScale (-0.3, 0.3), a drop of 1 gives
            // -0.5, which clamps to -0.3, so x and y become 0.7 of the starting scale. z is always
            // set to 1.
            float value = Mathf.Clamp((FollowingTransform.position.y - FollowingTransformStartingPos) / MaxDistance, MinMaxScale.x, MinMaxScale.y);
            transform.localScale = new Vector3(StartingScale.x * (1 + value), StartingScale.y * (1 + value), 1);
        }
    }
}
