// Stand-in for the Spine runtime's Unity component (Spine.Unity.SkeletonAnimation). Nothing is
// drawn: a skeleton holds the names of its animations and the component the one it plays.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Animation
    {
        public Animation(string name) { Name = name; }
        public string Name { get; private set; }
    }

    public class SkeletonData
    {
        public List<Animation> Animations = new List<Animation>();
    }

    public class Skeleton
    {
        public SkeletonData Data = new SkeletonData();
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public Skeleton skeleton = new Skeleton();
        /// <summary>The animation playing, or null when stopped.</summary>
        public string AnimationName { get; set; }
    }
}
