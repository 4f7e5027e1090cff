// Stand-in for the Torque X engine's 2D scene (GarageGames.Torque.T2D): scene objects with
// position, size, flips, link points and mounts; velocity physics; box collision; world limits;
// sprite animation and the camera. Nothing is drawn.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Materials;
using GarageGames.Torque.Sim;

namespace GarageGames.Torque.T2D
{
    public delegate void T2DOnCollisionDelegate(T2DSceneObject ourObject, T2DSceneObject theirObject, T2DCollisionInfo info, ref T2DResolveCollisionDelegate resolve, ref T2DCollisionMaterial physicsMaterial);

    public delegate void T2DResolveCollisionDelegate(T2DSceneObject ourObject, T2DSceneObject theirObject, ref T2DCollisionInfo info, T2DCollisionMaterial physicsMaterial, bool handleBoth);


    /// <summary>
    /// The registered scene objects. Each frame, after the ticks, it moves objects by their
    /// velocity, keeps them in their world limits, makes mounted objects follow, reports
    /// collisions and steps animations.
    /// </summary>
    public class T2DSceneGraph
    {
        private static T2DSceneGraph _instance = new T2DSceneGraph();
        internal List<T2DSceneObject> _objects = new List<T2DSceneObject>();

        public static T2DSceneGraph Instance { get { return _instance; } }

        public T2DSceneCamera Camera { get; set; }

        public void Update(float dt)
        {
            T2DSceneObject[] objects = _objects.ToArray();
            foreach (T2DSceneObject obj in objects)
            {
                if (obj.IsRegistered && obj.Physics != null && obj.MountedTo == null)
                {
                    obj.Position += obj.Physics.Velocity * dt;
                }
                if (obj.IsRegistered && obj.WorldLimit != null)
                {
                    obj.WorldLimit._Clamp(obj);
                }
            }
            foreach (T2DSceneObject obj in objects)
            {
                if (obj.IsRegistered && obj.MountedTo != null)
                {
                    obj._FollowMount();
                }
            }
            // All contacts are found before any is handled, so one object pushed out of another
            // still reaches the other's OnCollision.
            List<T2DSceneObject[]> pairs = new List<T2DSceneObject[]>();
            List<T2DCollisionInfo> infos = new List<T2DCollisionInfo>();
            for (int i = 0; i < objects.Length; i++)
            {
                for (int j = 0; j < objects.Length; j++)
                {
                    T2DCollisionInfo info;
                    if (i != j && _Overlaps(objects[i], objects[j], out info))
                    {
                        pairs.Add(new T2DSceneObject[] { objects[i], objects[j] });
                        infos.Add(info);
                    }
                }
            }
            for (int k = 0; k < pairs.Count; k++)
            {
                _Collide(pairs[k][0], pairs[k][1], infos[k]);
            }
            foreach (T2DSceneObject obj in objects)
            {
                T2DAnimatedSprite sprite = obj as T2DAnimatedSprite;
                if (sprite != null && sprite.IsRegistered)
                {
                    sprite._Animate(dt);
                }
            }
        }

        private static bool _Overlaps(T2DSceneObject ours, T2DSceneObject theirs, out T2DCollisionInfo info)
        {
            info = new T2DCollisionInfo();
            return ours.IsRegistered && theirs.IsRegistered && ours.CollisionsEnabled && theirs.CollisionsEnabled
                && ours.Collision != null && theirs.Collision != null && theirs.TestObjectType(ours.Collision.CollidesWith)
                && _OverlapImages(ours, theirs, out info);
        }

        /// <summary>
        /// The box test between two objects, each box the bounds of the object's first collision
        /// image's poly around its position, so a shape the game changes (a crouch) collides as changed.
        /// </summary>
        private static bool _OverlapImages(T2DSceneObject ours, T2DSceneObject theirs, out T2DCollisionInfo info)
        {
            Vector2 ourCentre, ourSize, theirCentre, theirSize;
            Collision2D._Box(((T2DPolyImage)ours.Collision.Images[0]).CollisionPoly, ours.Position, out ourCentre, out ourSize);
            Collision2D._Box(((T2DPolyImage)theirs.Collision.Images[0]).CollisionPoly, theirs.Position, out theirCentre, out theirSize);
            return Collision2D.Overlap(ourCentre, ourSize, theirCentre, theirSize, out info);
        }

        private static void _Collide(T2DSceneObject ours, T2DSceneObject theirs, T2DCollisionInfo info)
        {
            if (!ours.IsRegistered || !theirs.IsRegistered || !ours.CollisionsEnabled || !theirs.CollisionsEnabled)
            {
                return;
            }
            T2DResolveCollisionDelegate resolve = ours.Collision.ResolveCollision;
            T2DCollisionMaterial material = ours.Collision.CollisionMaterial;
            if (ours.Collision.OnCollision != null)
            {
                ours.Collision.OnCollision(ours, theirs, info, ref resolve, ref material);
            }
            if (resolve != null)
            {
                resolve(ours, theirs, ref info, material, false);
            }
            // A resolve that OnCollision took away leaves the overlap as it is: the object passes
            // through. The push is by the overlap left now, after the contacts handled before this one.
            bool passThrough = resolve == null && ours.Collision.ResolveCollision != null;
            if (ours.Collision.SolveOverlap && !passThrough && ours.Physics != null && ours.IsRegistered
                && _OverlapImages(ours, theirs, out info))
            {
                ours.Position += info.Penetration;
            }
        }
    }

    /// <summary>Box tests between scene objects.</summary>
    public static class Collision2D
    {
        /// <summary>
        /// True when the boxes (position +/- size/2) overlap; the normal points from theirs to
        /// ours along the axis of least overlap.
        /// </summary>
        public static bool Overlap(Vector2 ourPos, Vector2 ourSize, Vector2 theirPos, Vector2 theirSize, out T2DCollisionInfo info)
        {
            return _Overlap(ourPos, ourSize, theirPos, theirSize, false, out info);
        }

        /// <summary>The box test; with touching, boxes that only touch count as meeting too.</summary>
        private static bool _Overlap(Vector2 ourPos, Vector2 ourSize, Vector2 theirPos, Vector2 theirSize, bool touching, out T2DCollisionInfo info)
        {
            info = new T2DCollisionInfo();
            float overlapX = (ourSize.X + theirSize.X) / 2 - Math.Abs(ourPos.X - theirPos.X);
            float overlapY = (ourSize.Y + theirSize.Y) / 2 - Math.Abs(ourPos.Y - theirPos.Y);
            if (touching ? overlapX < 0 || overlapY < 0 : overlapX <= 0 || overlapY <= 0)
            {
                return false;
            }
            if (overlapX < overlapY)
            {
                info.Normal = new Vector2(ourPos.X < theirPos.X ? -1 : 1, 0);
                info.Penetration = info.Normal * overlapX;
            }
            else
            {
                info.Normal = new Vector2(0, ourPos.Y < theirPos.Y ? -1 : 1);
                info.Penetration = info.Normal * overlapY;
            }
            info.Position = ourPos;
            return true;
        }

        /// <summary>
        /// The box test over a move: the boxes around poly A at posA and poly B at posB; A moves
        /// by (velA - velB) x time, and boxes that touch at the end of the move meet. On a hit,
        /// location, normal (from B to A) and penetration are set.
        /// </summary>
        public static bool IntersectMovingPolyPoly(float time, Vector2[] polyA, Vector2[] polyB, Vector2 posA, Vector2 posB,
            float rotationA, float rotationB, Vector2 velA, Vector2 velB, ref Vector2 location, ref Vector2 normal,
            ref Vector2 penetrationVector, ref float penetration)
        {
            Vector2 centreA, sizeA, centreB, sizeB;
            _Box(polyA, posA, out centreA, out sizeA);
            _Box(polyB, posB, out centreB, out sizeB);
            Vector2 move = (velA - velB) * time;
            const int steps = 8;
            for (int i = 0; i <= steps; i++)
            {
                T2DCollisionInfo hit;
                if (_Overlap(centreA + move * i / steps, sizeA, centreB, sizeB, i == steps, out hit))
                {
                    normal = hit.Normal;
                    penetrationVector = hit.Penetration;
                    penetration = hit.Penetration.Length();
                    location = centreA + move * i / steps - new Vector2(normal.X * sizeA.X, normal.Y * sizeA.Y) / 2;
                    return true;
                }
            }
            return false;
        }

        /// <summary>The box around a poly placed at pos: its centre and size.</summary>
        internal static void _Box(Vector2[] poly, Vector2 pos, out Vector2 centre, out Vector2 size)
        {
            Vector2 min = new Vector2(float.MaxValue);
            Vector2 max = new Vector2(float.MinValue);
            foreach (Vector2 p in poly)
            {
                min = Vector2.Min(min, p);
                max = Vector2.Max(max, p);
            }
            centre = pos + (min + max) / 2;
            size = max - min;
        }
    }

    /// <summary>Where and how two objects met.</summary>
    public struct T2DCollisionInfo
    {
        public Vector2 Normal;
        public Vector2 Position;
        public Vector2 Penetration;
        public T2DSceneObject SceneObject;
        public T2DCollisionMaterial Material;
    }

    /// <summary>A surface's collision material.</summary>
    public class T2DCollisionMaterial
    {
    }

    /// <summary>A collision shape of a scene object.</summary>
    public class T2DCollisionImage
    {
        public T2DSceneObject SceneObject { get; set; }

        public virtual T2DCollisionImage Clone()
        {
            return (T2DCollisionImage)MemberwiseClone();
        }
    }

    /// <summary>
    /// A polygon collision shape: CollisionPolyBasis in -1..1 of the object's half size (a box by
    /// default); CollisionPoly the same points in world units around the object's position.
    /// </summary>
    public class T2DPolyImage : T2DCollisionImage
    {
        private Vector2[] _basis = new Vector2[] { new Vector2(-1, -1), new Vector2(1, -1), new Vector2(1, 1), new Vector2(-1, 1) };
        private Vector2[] _poly;
        private Vector2 _polySize;

        public Vector2[] CollisionPolyBasis
        {
            get { return _basis; }
            set { _basis = value; _poly = null; }
        }

        public Vector2[] CollisionPoly
        {
            get
            {
                Vector2 size = SceneObject != null ? SceneObject.Size : new Vector2(1, 1);
                if (_poly == null || _polySize != size)
                {
                    _polySize = size;
                    _poly = new Vector2[_basis.Length];
                    for (int i = 0; i < _basis.Length; i++)
                    {
                        _poly[i] = _basis[i] * size / 2;
                    }
                }
                return _poly;
            }
        }

        public override T2DCollisionImage Clone()
        {
            T2DPolyImage image = (T2DPolyImage)base.Clone();
            image._basis = (Vector2[])_basis.Clone();
            image._poly = _poly == null ? null : (Vector2[])_poly.Clone();
            return image;
        }
    }

    /// <summary>Base of the components a scene object reaches by name (Physics, Collision, ...).</summary>
    public class T2DComponent : TorqueComponent
    {
        public T2DSceneObject SceneObject { get { return Owner as T2DSceneObject; } }
    }

    /// <summary>Velocity that the scene moves its owner by each tick.</summary>
    public class T2DPhysicsComponent : T2DComponent
    {
        public Vector2 Velocity { get; set; }
        public float VelocityX { get { return Velocity.X; } set { Velocity = new Vector2(value, Velocity.Y); } }
        public float VelocityY { get { return Velocity.Y; } set { Velocity = new Vector2(Velocity.X, value); } }
        public float AngularVelocity { get; set; }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            ((T2DPhysicsComponent)obj).Velocity = Velocity;
        }
    }

    /// <summary>Which objects its owner collides with and what happens then.</summary>
    public class T2DCollisionComponent : T2DComponent
    {
        private List<T2DCollisionImage> _images = new List<T2DCollisionImage>();

        public T2DCollisionComponent()
        {
            SolveOverlap = true;
        }

        public TorqueObjectType CollidesWith { get; set; }
        public bool SolveOverlap { get; set; }
        public T2DOnCollisionDelegate OnCollision { get; set; }
        public T2DResolveCollisionDelegate ResolveCollision { get; set; }
        public T2DCollisionMaterial CollisionMaterial { get; set; }
        public List<T2DCollisionImage> Images { get { return _images; } set { _images = value; } }

        public void InstallImage(T2DCollisionImage image)
        {
            image.SceneObject = SceneObject;
            _images.Add(image);
        }

        public void RemoveImage(T2DCollisionImage image)
        {
            _images.Remove(image);
        }

        /// <summary>Without an image of its own, the owner collides as its box (a default poly image).</summary>
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (_images.Count == 0)
            {
                _images.Add(new T2DPolyImage());
            }
            foreach (T2DCollisionImage image in _images)
            {
                image.SceneObject = owner as T2DSceneObject;
            }
            return base._OnRegister(owner);
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            T2DCollisionComponent c = (T2DCollisionComponent)obj;
            c.CollidesWith = CollidesWith;
            c.SolveOverlap = SolveOverlap;
            c.CollisionMaterial = CollisionMaterial;
            c.Images = _images.ConvertAll(i => i.Clone());
        }
    }

    /// <summary>Keeps its owner between MoveLimitMin and MoveLimitMax and reports each hit.</summary>
    public class T2DWorldLimitComponent : T2DComponent
    {
        public Vector2 MoveLimitMin { get; set; }
        public Vector2 MoveLimitMax { get; set; }
        public T2DOnCollisionDelegate OnWorldLimit { get; set; }

        /// <summary>
        /// Keeps obj inside the limits (a zero-size box is no limit); on a hit, OnWorldLimit gets
        /// the normal pointing back inside.
        /// </summary>
        internal void _Clamp(T2DSceneObject obj)
        {
            if (MoveLimitMin == MoveLimitMax)
            {
                return;
            }
            Vector2 half = obj.Size / 2;
            Vector2 pos = obj.Position;
            Vector2 normal = Vector2.Zero;
            if (pos.X - half.X < MoveLimitMin.X) { pos.X = MoveLimitMin.X + half.X; normal.X = 1; }
            else if (pos.X + half.X > MoveLimitMax.X) { pos.X = MoveLimitMax.X - half.X; normal.X = -1; }
            if (pos.Y - half.Y < MoveLimitMin.Y) { pos.Y = MoveLimitMin.Y + half.Y; normal.Y = 1; }
            else if (pos.Y + half.Y > MoveLimitMax.Y) { pos.Y = MoveLimitMax.Y - half.Y; normal.Y = -1; }
            if (normal != Vector2.Zero)
            {
                obj.Position = pos;
                T2DCollisionInfo info = new T2DCollisionInfo();
                info.Normal = normal;
                info.Position = pos;
                T2DResolveCollisionDelegate resolve = null;
                T2DCollisionMaterial material = null;
                if (OnWorldLimit != null)
                {
                    OnWorldLimit(obj, null, info, ref resolve, ref material);
                }
            }
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            T2DWorldLimitComponent c = (T2DWorldLimitComponent)obj;
            c.MoveLimitMin = MoveLimitMin;
            c.MoveLimitMax = MoveLimitMax;
        }
    }

    /// <summary>Named offsets from an object's position, in its half-size units.</summary>
    public class T2DLinkPointComponent : T2DComponent
    {
        private Dictionary<string, Vector2> _points = new Dictionary<string, Vector2>();

        public bool HasLinkPoint(string name)
        {
            return name != null && _points.ContainsKey(name);
        }

        public void AddLinkPoint(string name, Vector2 position, float rotation)
        {
            _points[name] = position;
        }

        public void GetLinkPoint(string name, out Vector2 position, out float rotation)
        {
            _points.TryGetValue(name, out position);
            rotation = 0;
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            ((T2DLinkPointComponent)obj)._points = new Dictionary<string, Vector2>(_points);
        }
    }

    /// <summary>
    /// An object of the 2D scene: position, size, rotation, flips, visibility, layer and mounts.
    /// </summary>
    public class T2DSceneObject : TorqueObject
    {
        private T2DSceneObject _mountedTo;
        private Vector2 _mountOffset;
        private string _mountLinkPoint;
        private List<T2DSceneObject> _mounted = new List<T2DSceneObject>();

        public T2DSceneObject()
        {
            Size = new Vector2(1, 1);
            Visible = true;
            VisibilityLevel = 1;
            CollisionsEnabled = true;
        }

        public Vector2 Position { get; set; }
        public Vector2 Size { get; set; }
        public float Rotation { get; set; }
        public bool FlipX { get; set; }
        public bool FlipY { get; set; }
        public bool Visible { get; set; }
        public int Layer { get; set; }
        public bool CollisionsEnabled { get; set; }
        public bool IsOwnedByMount { get; set; }
        public bool InheritMountVisibility { get; set; }
        public bool InheritMountFlip { get; set; }
        public bool TrackMountRotation { get; set; }
        public float VisibilityLevel { get; set; }
        public bool CreateWithLinkPoints { get; set; }
        public bool UseMountForce { get; set; }
        public float MountForce { get; set; }
        public RenderMaterial Material { get; set; }
        public T2DSceneGraph SceneGraph { get { return T2DSceneGraph.Instance; } }
        public T2DSceneObject MountedTo { get { return _mountedTo; } }

        public T2DPhysicsComponent Physics { get { return Components.FindComponent<T2DPhysicsComponent>(); } }
        public T2DCollisionComponent Collision { get { return Components.FindComponent<T2DCollisionComponent>(); } }
        public T2DWorldLimitComponent WorldLimit { get { return Components.FindComponent<T2DWorldLimitComponent>(); } }
        public T2DLinkPointComponent LinkPoints { get { return Components.FindComponent<T2DLinkPointComponent>(); } }

        public void SetPosition(Vector2 position, bool resetInterpolation)
        {
            Position = position;
        }

        public void SetRotation(float rotation, bool resetInterpolation)
        {
            Rotation = rotation;
        }

        public void WarpToPosition(Vector2 position, float rotation)
        {
            Position = position;
            Rotation = rotation;
        }

        /// <summary>The world position of a link point, or the object's position when it has none.</summary>
        public Vector2 GetWorldLinkPosition(string linkPoint)
        {
            if (LinkPoints == null || !LinkPoints.HasLinkPoint(linkPoint))
            {
                return Position;
            }
            Vector2 offset;
            float rotation;
            LinkPoints.GetLinkPoint(linkPoint, out offset, out rotation);
            return Position + offset * Size / 2;
        }

        /// <summary>The world position of a point given in the object's half-size units, plus an offset.</summary>
        public Vector2 GetWorldLinkPosition(Vector2 linkPosition, float linkRotation, Vector2 offset)
        {
            return Position + linkPosition * Size / 2 + offset;
        }

        /// <summary>Mounts this object to another: it then follows that object's link point plus the offset.</summary>
        public void Mount(T2DSceneObject mountee, string linkPoint, Vector2 offset, float rotation, bool ownedByMount)
        {
            Dismount();
            _mountedTo = mountee;
            _mountLinkPoint = linkPoint;
            _mountOffset = offset;
            IsOwnedByMount = ownedByMount;
            mountee._mounted.Add(this);
            _FollowMount();
        }

        public void Mount(T2DSceneObject mountee, string linkPoint, bool ownedByMount)
        {
            Mount(mountee, linkPoint, Vector2.Zero, 0, ownedByMount);
        }

        public void Dismount()
        {
            if (_mountedTo != null)
            {
                _mountedTo._mounted.Remove(this);
                _mountedTo = null;
            }
        }

        /// <summary>The i-th object mounted to this one, or null.</summary>
        public T2DSceneObject GetMountedObject(int index)
        {
            return index >= 0 && index < _mounted.Count ? _mounted[index] : null;
        }

        /// <summary>The object mounted at that link point, or null.</summary>
        public T2DSceneObject GetMountedObject(string linkPoint)
        {
            return _mounted.Find(o => o._mountLinkPoint == linkPoint);
        }

        internal virtual void _FollowMount()
        {
            if (_mountedTo == null)
            {
                return;
            }
            Position = _mountedTo.GetWorldLinkPosition(_mountLinkPoint) + _mountOffset * _mountedTo.Size / 2;
            if (InheritMountVisibility)
            {
                Visible = _mountedTo.Visible;
            }
            if (InheritMountFlip)
            {
                FlipX = _mountedTo.FlipX;
                FlipY = _mountedTo.FlipY;
            }
            if (TrackMountRotation)
            {
                Rotation = _mountedTo.Rotation;
            }
        }

        public override void CopyTo(TorqueObject obj)
        {
            base.CopyTo(obj);
            T2DSceneObject o = (T2DSceneObject)obj;
            o.Position = Position;
            o.Size = Size;
            o.Rotation = Rotation;
            o.FlipX = FlipX;
            o.FlipY = FlipY;
            o.Visible = Visible;
            o.Layer = Layer;
            o.CollisionsEnabled = CollisionsEnabled;
            o.Material = Material;
            o.VisibilityLevel = VisibilityLevel;
            o.UseMountForce = UseMountForce;
            o.MountForce = MountForce;
        }

        internal override bool _OnRegister()
        {
            T2DSceneGraph.Instance._objects.Add(this);
            return base._OnRegister();
        }

        internal override void _OnUnregister()
        {
            base._OnUnregister();
            T2DSceneGraph.Instance._objects.Remove(this);
            foreach (T2DSceneObject mounted in _mounted.ToArray())
            {
                if (mounted.IsOwnedByMount)
                {
                    TorqueObjectDatabase.Instance.Unregister(mounted);
                }
                else
                {
                    mounted.Dismount();
                }
            }
            Dismount();
        }
    }

    /// <summary>A sprite of one material.</summary>
    public class T2DStaticSprite : T2DSceneObject
    {
    }

    /// <summary>
    /// An animation: its frames, their duration in seconds and whether it cycles.
    /// </summary>
    public class T2DAnimationData : TorqueObject
    {
        private List<RectangleF> _frames = new List<RectangleF>();

        public T2DAnimationData()
        {
            AnimationDuration = 1;
            AnimationCycle = true;
        }

        public List<RectangleF> AnimationFramesList { get { return _frames; } set { _frames = value; } }
        public string AnimationFrames { get; set; }
        public float AnimationDuration { get; set; }
        public bool AnimationCycle { get; set; }
        public RenderMaterial Material { get; set; }

        /// <summary>The frame count: the frames list, else the numbers in AnimationFrames, else one.</summary>
        public int FrameCount
        {
            get
            {
                if (_frames.Count > 0)
                {
                    return _frames.Count;
                }
                if (!string.IsNullOrEmpty(AnimationFrames))
                {
                    return AnimationFrames.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Length;
                }
                return 1;
            }
        }
    }

    public delegate void OnAnimationEndDelegate();

    /// <summary>
    /// A sprite playing an animation: frames step over the animation's duration; a non-cycling
    /// animation stops on its last frame and fires OnAnimationEnd once.
    /// </summary>
    public class T2DAnimatedSprite : T2DSceneObject
    {
        private float _time;
        private bool _playing;
        private bool _paused;

        public T2DAnimatedSprite()
        {
            AnimationTimeScale = 1;
        }

        public T2DAnimationData AnimationData { get; set; }
        public int CurrentFrame { get; private set; }
        public int FinalFrame { get { return AnimationData == null ? 0 : AnimationData.FrameCount - 1; } }
        public bool IsAnimationPlaying { get { return _playing && !_paused; } }
        public bool PlayOnLoad { get; set; }
        public OnAnimationEndDelegate OnAnimationEnd { get; set; }

        public void PlayAnimation(T2DAnimationData animation)
        {
            AnimationData = animation;
            PlayAnimation();
        }

        public void PlayAnimation()
        {
            CurrentFrame = 0;
            _time = 0;
            _playing = AnimationData != null;
            _paused = false;
        }

        public float AnimationTimeScale { get; set; }

        public void PauseAnimation()
        {
            _paused = true;
        }

        /// <summary>Steps the animation by elapsed seconds, even while paused.</summary>
        public void UpdateAnimation(float elapsed)
        {
            bool paused = _paused;
            _paused = false;
            _Animate(elapsed);
            _paused = paused;
        }

        public void SetAnimationFrame(uint frame)
        {
            CurrentFrame = Math.Max(0, Math.Min((int)frame, FinalFrame));
            if (AnimationData != null && AnimationData.FrameCount > 0)
            {
                _time = AnimationData.AnimationDuration * CurrentFrame / AnimationData.FrameCount;
            }
        }

        internal void _Animate(float dt)
        {
            if (!IsAnimationPlaying || AnimationData == null)
            {
                return;
            }
            _time += dt * AnimationTimeScale;
            float duration = Math.Max(AnimationData.AnimationDuration, 0.0001f);
            int count = AnimationData.FrameCount;
            if (_time >= duration && !AnimationData.AnimationCycle)
            {
                CurrentFrame = count - 1;
                _playing = false;
                if (OnAnimationEnd != null)
                {
                    OnAnimationEnd();
                }
                return;
            }
            CurrentFrame = (int)(_time % duration / duration * count) % count;
        }

        public override void CopyTo(TorqueObject obj)
        {
            base.CopyTo(obj);
            T2DAnimatedSprite s = (T2DAnimatedSprite)obj;
            s.AnimationData = AnimationData;
            s.PlayOnLoad = PlayOnLoad;
        }

        internal override bool _OnRegister()
        {
            if (PlayOnLoad && AnimationData != null)
            {
                PlayAnimation();
            }
            return base._OnRegister();
        }
    }

    /// <summary>The view: its centre is its position, Extent its size in world units.</summary>
    public class T2DSceneCamera : T2DSceneObject
    {
        public T2DSceneCamera()
        {
            Extent = new Vector2(100, 75);
            FarDistance = 1000;
        }

        public Vector2 Extent { get; set; }
        public Vector2 CenterPosition { get { return Position; } set { Position = value; } }
        public Vector2 SceneMin { get { return Position - Extent / 2; } }
        public Vector2 SceneMax { get { return Position + Extent / 2; } }
        public float CameraAspectRatio { get { return Extent.X / Extent.Y; } }
        public float FarDistance { get; set; }
        public bool UseCameraWorldLimits { get; set; }
        public Vector2 CameraWorldLimitMin { get; set; }
        public Vector2 CameraWorldLimitMax { get; set; }

        internal override bool _OnRegister()
        {
            T2DSceneGraph.Instance.Camera = this;
            return base._OnRegister();
        }
    }

    /// <summary>A particle effect: holds whether it plays; draws nothing.</summary>
    public class T2DParticleEffect : T2DSceneObject
    {
        public bool EffectPlaying { get; private set; }
        public bool PlayOnLoad { get; set; }

        public void PlayEffect(bool restart)
        {
            EffectPlaying = true;
        }

        public void StopEffect(bool killEffect)
        {
            EffectPlaying = false;
        }

        public override void CopyTo(TorqueObject obj)
        {
            base.CopyTo(obj);
            ((T2DParticleEffect)obj).PlayOnLoad = PlayOnLoad;
        }

        internal override bool _OnRegister()
        {
            if (PlayOnLoad)
            {
                PlayEffect(true);
            }
            return base._OnRegister();
        }
    }

    /// <summary>A scrolling sprite; nothing scrolls.</summary>
    public class T2DScroller : T2DSceneObject
    {
    }
}
