/*
 * Loads animation data from a binary reader and plays it back by writing curve values into
 * GameObjects' transforms, materials, cameras and sprites. An Animation owns its clips and keeps
 * one AnimationState per clip, keyed by clip name. Play and CrossFade put states into
 * playingStates. Each Animation.Update advances those states by Time.deltaTime and maps their
 * clocks through the wrap mode. The clip then passes the time to each AnimationClipCurveData,
 * which evaluates its IAnimationCurve and writes into a target found by path under the Animation's
 * owner. RenderQueue separately pairs a queue number with a list of GameObjects.
 */
using System;
using Sce.PlayStation.Core;
using System.Collections.Generic;



namespace VelroNor
{
    /// <summary>
    /// Pairs a render queue number with the GameObjects placed in it; the list starts empty and is
    /// filled elsewhere.
    /// </summary>
    public class RenderQueue
    {
        public int renderQueue;
        public List<GameObject> objects;
        
        public RenderQueue(int renderQueue)
        {
            this.renderQueue = renderQueue;
            this.objects = new List<GameObject>();
        }
    }

    /// <summary>
    /// Holds every clip of one object's animation and the playback states built from them; owner
    /// must be set before Play, Sample or Update, because target lookup, events and finish
    /// callbacks all go through it.
    /// </summary>
    public class Animation : BaseObject
    {
        public bool enabled;
        public bool playAutomatically;
        public WrapMode wrapMode;
        public int clipId;
        public int[] clipsIds;
        public AnimationClip clip;
        public AnimationClip[] clips;

        /// <summary>
        /// One state per clip, keyed by clip name, built once in the reader constructor.
        /// </summary>
        public Dictionary<string, AnimationState> states;
        /// <summary>
        /// The states that Update advances, in the order they were added; a later state overwrites
        /// what an earlier one wrote to the same property in the same frame.
        /// </summary>
        public List<AnimationState> playingStates;
        public GameObject owner;

        /// <summary>
        /// Update rebuilds this from playingStates, so it turns false once every playing state has
        /// finished or faded out.
        /// </summary>
        public bool isPlaying;
        
        /// <summary>
        /// Leaves clips, states and playingStates null, so only the reader constructor yields an
        /// Animation that can play.
        /// </summary>
        public Animation(string name): base(name)
        {
        }
        
        /// <summary>
        /// Reads in this order: the autoplay flag, the enabled flag, the wrap mode, the default
        /// clip id and the clip id array. The wrap mode is read before the states are built, so
        /// AnimationState can fall back to it.
        /// </summary>
        public Animation(PSSBinaryReader reader):base(reader)
        {
            playAutomatically = reader.ReadBoolean();
            enabled = reader.ReadBoolean();

            wrapMode = (WrapMode)reader.ReadInt32();
            clipId = reader.ReadInt32();
            clipsIds = reader.ReadInt32Array();

            // A null id array gives an empty clips array, so states is empty and every lookup by
            // name fails quietly.
            if (clipsIds!=null)
            {
                clips = new AnimationClip[clipsIds.Length];
                for (int i=0; i<clipsIds.Length; i++)
                {

                    AnimationClip clip = ObjectManager.Instance.GetObject<AnimationClip>(clipsIds[i]);

                    // each animation has its own clips
                    if (clip.parent== null)
                    {
                        clip.parent = this;
                    }
                    // A clip that another Animation already owns is cloned, so curve targets and
                    // curve caches are never shared. If two Animations list the same clip id, the
                    // first claims the loaded clip and the second gets a copy.
                    if (clip.parent != this)
                    {
                        clip = clip.CloneClip();
                        clip.parent = this;
                    }

                    clips[i] = clip;
                    // The default clip is the one whose id equals clipId; if none matches, clip
                    // stays null and Start and Play() do nothing.
                    if (this.clipId == clipsIds[i]) 
                        this.clip = this.clips[i];
                }
            }
            else
                clips = new AnimationClip[0];

            this.states = new Dictionary<string, AnimationState>();
            for (int i=0; i<clips.Length; i++)
            {
                // Dictionary.Add throws if two clips share a name.
                this.states.Add(this.clips[i].name, new AnimationState(this.clips[i], this));
            }

            this.playingStates = new List<AnimationState>();
            this.isPlaying = false;
        }
        
        /// <summary>
        /// Plays the default clip once when autoplay is on, unless something is already playing.
        /// </summary>
        public void Start()
        {
            if (this.playAutomatically) 
            {
                if (this.clip!=null && !this.isPlaying)
                    this.Play(this.clip.name);
            }
            
        }
        /// <summary>
        /// Plays the default clip at full weight; does nothing when there is none.
        /// </summary>
        public void Play()
        {
            if (this.clip != null)
            {
                this.Play(this.clip.name);
            }
        }
        
        /// <summary>
        /// An unknown name is ignored. Otherwise every playing state is stopped and rewound,
        /// including this one, so replaying the current clip restarts it from its beginning. The
        /// state then starts alone at weight 1, because Start() passes -1.
        /// </summary>
        public void Play(string name)
        {
            AnimationState state;
            if(!this.states.TryGetValue(name, out state))
                return;
            
            for (int i = 0; i < this.playingStates.Count; i++)
                this.playingStates[i].Stop();
            
            this.playingStates.Clear();
            this.playingStates.Add(state);
            state.Start();
            
            this.isPlaying = true;
        }
        
        /// <summary>
        /// Pause and Resume change only the Animation's own enabled field; each state keeps its own
        /// enabled flag.
        /// </summary>
        public void Pause()
        {
            this.enabled = false;
        }
        
        public void Resume()
        {
            this.enabled = true;
        }
        
        /// <summary>
        /// Applies the clip once at the given time with weight 1, and leaves the state's clock,
        /// weight and events alone. A null name means the default clip.
        /// </summary>
        public void Sample(string name, float time)
        {
            if (name == null)
            {
                if (this.clip != null)
                    name = this.clip.name;
                else
                    return;
            }

            AnimationState state;
            if(!this.states.TryGetValue(name, out state))
                return;

            state.Sample(time);
        }
        
        /// <summary>
        /// Does nothing for an unknown name or a state that is already playing. Otherwise the state
        /// joins the others at full weight, so both clips write their targets each Update.
        /// </summary>
        public void CrossFade(string name, float fadeLength = 0.3f)
        {
            AnimationState state;
            if(!this.states.TryGetValue(name, out state))
                return;
            
            // no blending with the current clips
            if(!this.playingStates.Contains(state))
            {
                this.playingStates.Add(state);
                state.Start(-1);
                this.isPlaying = true;
            }
        }
        
        /// <summary>
        /// Stop rewinds and disables every playing state but, unlike a clip that ends in Update,
        /// calls no OnAnimationClipFinished on the owner.
        /// </summary>
        public void Stop()
        {
            if(this.isPlaying)
            {
                this.isPlaying = false;
                
                for(int i = 0; i < this.playingStates.Count; i++)
                {
                    this.playingStates[i].Stop();
                }
                
                this.playingStates.Clear();
            }
        }
        
        /// <summary>
        /// Returns null for a name with no state.
        /// </summary>
        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                if (this.states.TryGetValue(name, out state))
                {
                    return state;
                }
                return null;
            }
        }
        
        /// <summary>
        /// Linear search by clip name; returns null if no clip matches.
        /// </summary>
        public AnimationClip FindClip(string name)
        {
            for (int i=0; i<this.clips.Length; i++)
                if (this.clips[i].name.Equals(name))
                    return this.clips[i];

            return null;
        }
        
        public bool HasState(string name)
        {
            return (this[name] != null);
        }
        
        /// <summary>
        /// Resets clock and event cursor on every state, playing or not, without stopping any of
        /// them.
        /// </summary>
        public void Rewind()
        {
            foreach (KeyValuePair<string,AnimationState> pair in this.states)
            {
                pair.Value.Rewind();
            }
        }
        
        /// <summary>
        /// Prints the indent, the name, the default clip's name (or "null") and the number of
        /// clips.
        /// </summary>
        public void Dump(string indent)
        {
            Console.WriteLine("{0}[Animation] \"{1}\" {2}, {3}",
                              indent, this.name, (this.clip==null?"null":this.clip.name), this.clips.Length);
        }
        
        /// <summary>
        /// True only while the Animation is playing and the named state itself is enabled.
        /// </summary>
        public bool IsPlaying(string name)
        {
            // A name with no state is not playing.
            if (this.isPlaying && this.HasState(name) && this[name].enabled)
                return true;
            else
                return false;
        }
        
        /// <summary>
        /// Binds every clip's curves to objects under owner and copies shared materials for colour
        /// curves.
        /// </summary>
        public void SetTargets()
        {
            if (this.clips == null)
                return;
            
            for (int i=0; i<this.clips.Length; i++)
            {
                this.clips[i].SetTargets(this.owner, true);
            }        
        }        
        
        /// <summary>
        /// First advances every playing state, then drops those that disabled themselves by ending
        /// a Once clip or finishing a fade-out.
        /// </summary>
        public void Update()
        {
            for(int i = 0; i < this.playingStates.Count; i++)
            {
                this.playingStates[i].Update();
            }
            
            // RemoveAt shifts the rest left, so i-- then i++ checks the same index again. With [A,
            // B, C] and B disabled, B is removed at i = 1, i returns to 1 and C is checked next.
            for(int i = 0; i < this.playingStates.Count;)
            {
                if(!this.playingStates[i].enabled)
                {
                    this.playingStates.RemoveAt(i);
                    i--;
                }
                
                i++;
            }
            
            this.isPlaying = this.playingStates.Count > 0 ? true : false;
        }
    }   
    
    /// <summary>
    /// A named animation of fixed length made of per-property curves, plus optional timed events.
    /// </summary>
    public class AnimationClip : BaseObject
    {
        public float length;
        public float frameRate;
        public WrapMode wrapMode;        
        public AnimationClipCurveData[] curvesData;
        public AnimationEvent[] events;
        
        /// <summary>
        /// The Animation that owns this clip; it stays null until an Animation's reader constructor
        /// claims the clip.
        /// </summary>
        public Animation parent;
        
        public AnimationClip(string name) : base(name)
        {
            parent = null;
        }
        
        /// <summary>
        /// Reads length, frame rate, wrap mode, a curve count with that many curve records, then an
        /// event count with that many events.
        /// </summary>
        public AnimationClip(PSSBinaryReader reader):base(reader)
        {
            this.length = reader.ReadSingle();
            this.frameRate = reader.ReadSingle();
            this.wrapMode = (WrapMode)reader.ReadInt32();
            
            int curvesDataCount = reader.ReadInt32();
            // A count of zero or less gives an empty curve array rather than null, so SetTargets
            // and Update can always loop.
            if(curvesDataCount > 0)
            {
                this.curvesData = new AnimationClipCurveData[curvesDataCount];
                for(int i = 0; i < curvesDataCount; i++)
                {
                    this.curvesData[i] = new AnimationClipCurveData(reader);
                }
            }
            else
            {
                this.curvesData = new AnimationClipCurveData[0];
            }
            
            int eventCount = reader.ReadInt32();
            // An event count of -1 means no event list, and AnimationState skips event firing when
            // events is null; 0 gives an empty array.
            if(eventCount == -1)
                this.events = null;
            else
            {
                this.events = new AnimationEvent[eventCount];
                for(int i = 0; i < eventCount; i++)
                {
                    this.events[i] = new AnimationEvent(reader);
                }
            }

            parent = null;
        }
        
        /// <summary>
        /// Copies each curve record, so the copy binds and caches its own targets, but shares the
        /// events array. parent stays null for the caller to set.
        /// </summary>
        AnimationClip(AnimationClip source) : base(source.name)
        {
            this.length = source.length;
            this.frameRate = source.frameRate;
            this.wrapMode = source.wrapMode;
            this.events = source.events;
            this.curvesData = new AnimationClipCurveData[source.curvesData.Length];
            for (int i=0; i<this.curvesData.Length; i++)
            {
                this.curvesData[i] = source.curvesData[i].CloneCurveData();
            }

        }

        
        public AnimationClip CloneClip()
        {
            return new AnimationClip(this);
        }
        
        /// <summary>
        /// Resolves each curve's target by path under go; curves that already hold a target keep
        /// it.
        /// </summary>
        public void SetTargets(GameObject go, bool cloneMaterials)
        {
            for (int i=0; i<this.curvesData.Length; i++)
            {
                this.curvesData[i].SetTarget(go, cloneMaterials);
            }
        }
        
        /// <summary>
        /// Writes every curve's value at time, scaled by weight, into its target.
        /// </summary>
        public void Update(float time, float weight)
        {
            for (int i=0; i<this.curvesData.Length; i++)
            {
                this.curvesData[i].Update(time, weight);
            }
        }
    }
    
    /// <summary>
    /// One animated property: a path from the owner to the target object, which property to set,
    /// and the curve that gives its value.
    /// </summary>
    public class AnimationClipCurveData
    {
        public string path;
        public PSSAnimationCurveDataTarget pssTargetType;
        public int targetId;
        public IAnimationCurve curve;
        /// <summary>
        /// Found once by path and then reused, until a clone starts again with null.
        /// </summary>
        public GameObject targetGO;        
        
        protected ObjectManager objectManager;

        /// <summary>
        /// Reads the path, the target property and a curve flag, then, if the flag is 1, the curve
        /// type and that curve's data.
        /// </summary>
        public AnimationClipCurveData(PSSBinaryReader reader)
        {
            this.objectManager = ObjectManager.Instance;
            this.path = reader.ReadString();
            this.pssTargetType = (PSSAnimationCurveDataTarget)reader.ReadInt32();
            
            int curveType = reader.ReadInt32();
            // Only curve type 1 carries curve data. Otherwise curve stays null, and Update skips
            // it.
            if(curveType == 1)
            {
                AnimationCurveType type = (AnimationCurveType)reader.ReadInt32();
                // A curve type other than these four also leaves curve null.
                switch(type)
                {
                case AnimationCurveType.Const:
                    this.curve = new ConstAnimationCurve(reader);
                    break;
                case AnimationCurveType.Degenerated:
                    this.curve = new DegeneratedAnimationCurve(reader);
                    break;
                case AnimationCurveType.Frames:
                    this.curve = new FramesAnimationCurve(reader);
                    break;
                case AnimationCurveType.Keyframes:
                    this.curve = new KeyframesAnimationCurve(reader);
                    break;
                }
            }
            else
            {
                this.curve = null;
            }
        }
        
        /// <summary>
        /// The curve is cloned so its state, such as the step curve's search index, is not shared.
        /// The target is left null so the copy resolves it under its own owner.
        /// </summary>
        AnimationClipCurveData(AnimationClipCurveData source)
        {
            // it's safe to copy things like the names cause they are readonly
            this.objectManager = source.objectManager;
            this.path = source.path;
            this.pssTargetType = source.pssTargetType;
            this.targetId = source.targetId;
            if (source.curve == null)
            {
                this.curve=null;
            }
            else 
            {
                this.curve = source.curve.CloneCurve();
            }
            this.targetGO = null;
        }

        public AnimationClipCurveData CloneCurveData()
        {
            return new AnimationClipCurveData(this);
        }
        
        /// <summary>
        /// Only the first call looks up the target, so later calls with another go keep the first
        /// match. For colour curves, a material still marked _shared is replaced by a copy before
        /// this object's colour is animated.
        /// </summary>
        public void SetTarget(GameObject go, bool cloneMaterials)
        {
            if (this.targetGO == null)
                this.targetGO = this.objectManager.FindByName(go, this.path);
           
           // A path that matches no object leaves the curve without a target, which Update skips.
           if (cloneMaterials && this.targetGO != null)
           {
               if (this.pssTargetType == PSSAnimationCurveDataTarget.ColorR || 
                   this.pssTargetType == PSSAnimationCurveDataTarget.ColorG ||
                   this.pssTargetType == PSSAnimationCurveDataTarget.ColorB ||
                   this.pssTargetType == PSSAnimationCurveDataTarget.ColorA)
               {
                    if (this.targetGO.material._shared)
                    {
                        Material mat = new Material(this.targetGO.material);
                        this.targetGO.SetMaterial(mat);
                    }
               }
           }
        }

        /// <summary>
        /// The curve value is multiplied by weight and assigned outright, not blended with the
        /// current value: weight 0.5 and a curve value of 4 set localPosition.X to 2.
        /// </summary>
        public void Update(float time, float weight)
        {
            if (this.targetGO == null || this.curve == null)
                return;
            
            float a = this.curve.Evaluate(time)*weight;
            
            switch(this.pssTargetType)
            {
            case PSSAnimationCurveDataTarget.LocalPositionX:
                this.targetGO.localPosition.X = a;
                break;
            case PSSAnimationCurveDataTarget.LocalPositionY:
                this.targetGO.localPosition.Y = a;
                break;
            case PSSAnimationCurveDataTarget.LocalPositionZ:
                this.targetGO.localPosition.Z = a;
                break;
            case PSSAnimationCurveDataTarget.LocalScaleX:
                this.targetGO.localScale.X = a;
                break;
            case PSSAnimationCurveDataTarget.LocalScaleY:
                this.targetGO.localScale.Y = a;
                break;
            case PSSAnimationCurveDataTarget.LocalScaleZ:
                this.targetGO.localScale.Z = a;
                break;
            case PSSAnimationCurveDataTarget.LocalRotationX:
                // A frame curve gives the two neighbouring samples into q1 and q2 and the fraction
                // into pos, without weight. Other curves set q1 and q2 to the same weighted value.
                if (this.curve is FramesAnimationCurve)
                    (this.curve as FramesAnimationCurve).GetPair(time, out this.targetGO.q1.X, out this.targetGO.q2.X, out this.targetGO.pos);
                else {
                    this.targetGO.q1.X = a;
                    this.targetGO.q2.X = a;
                }
               break;
            case PSSAnimationCurveDataTarget.LocalRotationY:
                if (this.curve is FramesAnimationCurve)
                    (this.curve as FramesAnimationCurve).GetPair(time, out this.targetGO.q1.Y, out this.targetGO.q2.Y, out this.targetGO.pos);
                else {
                    this.targetGO.q1.Y=a;
                    this.targetGO.q2.Y=a;
                }
                break;
            case PSSAnimationCurveDataTarget.LocalRotationZ:
                if (this.curve is FramesAnimationCurve)
                    (this.curve as FramesAnimationCurve).GetPair(time, out this.targetGO.q1.Z, out this.targetGO.q2.Z, out this.targetGO.pos);
                else {
                    this.targetGO.q1.Z=a;
                    this.targetGO.q2.Z=a;
                }
                break;
            case PSSAnimationCurveDataTarget.LocalRotationW:
                if (this.curve is FramesAnimationCurve)
                    (this.curve as FramesAnimationCurve).GetPair(time, out this.targetGO.q1.W, out this.targetGO.q2.W, out this.targetGO.pos);
                else {
                    this.targetGO.q1.W=a;
                    this.targetGO.q2.W=a;
                }
                // The rotation is rebuilt only when the W curve runs, from whatever X, Y and Z
                // values q1 and q2 hold then. The pos last written, the W curve's own, sets the
                // slerp amount.
                this.targetGO.q1.Slerp(ref this.targetGO.q2, this.targetGO.pos, out this.targetGO.localRotation);
                break;
            case PSSAnimationCurveDataTarget.RendererEnabled:
                // The renderer is on only when the value is strictly within 0.5 of 1: 1 turns it
                // on, while 0, or 1 at weight 0.5, turns it off.
                this.targetGO.SetRendererEnabled((FMath.Abs(a - 1.0f) < 0.5f));
                break;
            case PSSAnimationCurveDataTarget.ColorR:
                this.targetGO.material._color.R = a;
                break;
            case PSSAnimationCurveDataTarget.ColorG:
                this.targetGO.material._color.G = a;
                break;
            case PSSAnimationCurveDataTarget.ColorB:
                this.targetGO.material._color.B = a;
                break;
            case PSSAnimationCurveDataTarget.ColorA:
                this.targetGO.material._color.A = a;
                break;
            case PSSAnimationCurveDataTarget.CameraOrthographicSize:
                (this.targetGO as Camera).SetOrthographicsSize(a);
                break;
            case PSSAnimationCurveDataTarget.frameIndex:
                (this.targetGO as Sprite).ChangeFrame2(a);
                break;
            case PSSAnimationCurveDataTarget.frameIndex_Unity:
                (this.targetGO as Sprite).ChangeFrame3(a);
                break;
            }
        }
    }

    /// <summary>
    /// Gives the same value at every time; a clone copies only that value.
    /// </summary>
    public class ConstAnimationCurve : IAnimationCurve
    {
        public float constValue;
        
        ConstAnimationCurve(ConstAnimationCurve source)
        {
            this.constValue = source.constValue;
        }
         
        public ConstAnimationCurve(float constValue)
        {
            this.constValue = constValue;
        }
        public ConstAnimationCurve(PSSBinaryReader reader)
        {
            this.constValue = reader.ReadSingle();
        }

        public float Evaluate(float time)
        {
            return this.constValue;
        }
        
        public IAnimationCurve CloneCurve()
        {
            return new ConstAnimationCurve(this);
        }
    }
    
    
    /// <summary>
    /// Samples spaced evenly at fps per second; length holds the last valid index, not a duration.
    /// </summary>
    public class FramesAnimationCurve : IAnimationCurve
    {
        public float fps; // keyframes per second
        public float[] values;

        public int border;
        public int length;
        
        public FramesAnimationCurve(float fps, float[] values)
        {
            this.fps = fps;
            this.values = values;
            // length is one less than the sample count, so values[frame + 1] exists for every
            // frame below length.
            this.length = values.Length-1;
        }

        public FramesAnimationCurve(PSSBinaryReader reader)
        {
            this.fps = reader.ReadSingle();
            this.values = reader.ReadFloatArray();
            this.length = values.Length-1;
        }
        
        FramesAnimationCurve(FramesAnimationCurve source)
        {
            this.fps = source.fps;
            this.values = source.values;
            this.length = source.length;
        }

        /// <summary>
        /// With fps 10 and values [0, 2, 4], time 0.15 gives frame 1 and returns Lerp(2, 4, 0.5) =
        /// 3. Time 0.25 gives frame 2, which is not below length, so it returns 4. Time must not be
        /// negative, since frame indexes values directly.
        /// </summary>
        public float Evaluate(float time)
        {
            float  frame_f = time*fps;
            float frame_f_floor = (float)FMath.Floor(frame_f);
            int frame = (int)frame_f_floor;
            if (frame >=length)
            {
                return values[length];
            } else {
                return FMath.Lerp(values[frame], values[frame+1], frame_f - frame_f_floor);
            }
        }

        /// <summary>
        /// Same frame lookup as Evaluate, but returns both neighbouring samples and the fraction so
        /// the caller can slerp. At or past the end it gives the last sample twice with pos 1.
        /// </summary>
        public void GetPair(float time, out float val1, out float val2, out float pos)
        {
            float frame_f = time * fps;
            float frame_f_floor = (float)FMath.Floor(frame_f);
            int frame = (int)frame_f_floor;
            if (frame >=length)
            {
                val1=values[length];
                val2=values[length];
                pos = 1.0f;
            } else {
                val1=values[frame];
                val2=values[frame+1];
                pos=frame_f-frame;
            }
            
        }


        public IAnimationCurve CloneCurve()
        
        {
            return new FramesAnimationCurve(this);
        }
    }   
    
    /// <summary>
    /// A step curve: each key's value holds until the next key. currentIndex remembers the last key
    /// found, so times that move steadily forward or back scan only a few keys.
    /// </summary>
    public class DegeneratedAnimationCurve : IAnimationCurve
    {
        public InterpolatedKeyframe[] keyframes;
        public int currentIndex;

        /// <summary>
        /// Starting at index 1 means a time before the last key reads keyframes[1], so such a curve
        /// needs at least two keys sorted by time.
        /// </summary>
        public DegeneratedAnimationCurve(InterpolatedKeyframe[] keyframes)
        {
            this.keyframes = keyframes;
            currentIndex=1;
        }
        
        public DegeneratedAnimationCurve(PSSBinaryReader reader)
        {
            int n = reader.ReadInt32();
            
            this.keyframes = new InterpolatedKeyframe[n];
            for(int i = 0; i < n; i++)
            {
                this.keyframes[i] = new InterpolatedKeyframe(reader);
            }
            currentIndex=1;

        }
        
        /// <summary>
        /// The keyframes are shared but the search index is reset, so each clone keeps its own
        /// cache.
        /// </summary>
        DegeneratedAnimationCurve(DegeneratedAnimationCurve source)
        {
            this.keyframes = source.keyframes;
            currentIndex=1;
        }
        
        /// <summary>
        /// Keys at times 0, 1, 2 with values a, b, c, starting at index 1. Time 1.5 is past key 1,
        /// scans forward, stops at key 2 and returns b. Time 0.5 is not past key 2, scans back to
        /// key 0 and returns a. Time 2 or later returns c at once.
        /// </summary>
        public float Evaluate(float time)
        {
            if (time >= keyframes[keyframes.Length - 1].time) return keyframes[keyframes.Length - 1].value;
            else 
            {
                if (time > keyframes[currentIndex].time)
                {
                    int begIdx = currentIndex + 1;
                    if (begIdx>keyframes.Length-1) begIdx=keyframes.Length-1;
                    for (int i=begIdx; i<keyframes.Length;i++)
                    {
   
                        if (time < keyframes[i].time)
                        {
                            currentIndex=i;
                            return keyframes[i-1].value;
                        }
                    }
                    return keyframes[keyframes.Length-1].value;
                }
                else 
                {
                    int begIdx = currentIndex - 1;
                    if (begIdx < 0) begIdx = 0;
                    for (int i=begIdx; i>=0;i--)
                    {
   
                        if (time >=keyframes[i].time)
                        {
                            currentIndex=i;
                            return keyframes[i].value;
                        }
                    }
                    return keyframes[0].value;
                }
            }
        }
        public IAnimationCurve CloneCurve()
        {
            return new DegeneratedAnimationCurve(this);
        }
    }
    
    /// <summary>
    /// A cubic Hermite curve through keys that each carry a value and in and out tangents.
    /// </summary>
    public class KeyframesAnimationCurve : IAnimationCurve
    {
        public Keyframe[] keyframes;
        
        public KeyframesAnimationCurve(Keyframe[] keyframes)
        {
            this.keyframes = keyframes;
        }
        
        public KeyframesAnimationCurve(PSSBinaryReader reader)
        {
            int n = reader.ReadInt32();
            
            this.keyframes = new Keyframe[n];
            for(int i = 0; i < n; i++)
            {
                this.keyframes[i] = new Keyframe(reader);
            }
        }
        KeyframesAnimationCurve(KeyframesAnimationCurve source)
        {
            this.keyframes = source.keyframes;
        }
        
        /// <summary>
        /// Each call scans from the first key. A time before the first key gives a negative alpha,
        /// so the first segment's cubic is extended backwards. Keys (0, 0, outTangent 0) and (1,
        /// 10, inTangent 0) at time 0.5 give alpha 0.5, both value weights 0.5, and so 5.
        /// </summary>
        public float Evaluate(float time)
        {
            Keyframe prevKeyframe = this.keyframes[0];
            
            for(int i = 1; i < this.keyframes.Length; i++)
            {
                Keyframe thisKeyframe = this.keyframes[i];
                // The first key whose time is at or after the given time closes the segment, and
                // the Hermite basis blends the two keys with their tangents, the first key's
                // outTangent and the second's inTangent, scaled by the segment's length.
                if(thisKeyframe.time >= time)
                {
                    float duration = thisKeyframe.time - prevKeyframe.time;
                    float alpha = (time - prevKeyframe.time) / duration;
                    float alphaSqr = alpha * alpha;
                    float alphaCub = alphaSqr * alpha;
                    return (2f * alphaCub - 3f * alphaSqr + 1f) * prevKeyframe.value + (alphaCub - 2f * alphaSqr + alpha) * prevKeyframe.outTangent * duration + (3f * alphaSqr - 2f * alphaCub) * thisKeyframe.value + (alphaCub - alphaSqr) * thisKeyframe.inTanget * duration;
                }
                
                prevKeyframe = thisKeyframe;
            }
            
            // A time later than the last key, or a single key, holds the last value.
            return prevKeyframe.value;
        }
        
        public IAnimationCurve CloneCurve()
        {
            return new KeyframesAnimationCurve(this);
        }
    }
    
    /// <summary>
    /// A function call scheduled at a time within a clip, passed to the owner's OnAnimationEvent
    /// when playback reaches it.
    /// </summary>
    public class AnimationEvent
    {
        public string stringParameter;
        public float floatParameter;
        public int intParameter;
        public int objectReferenceParameter;
        public string functionName;
        public float time;
        public int messageOptions;
        
        /// <summary>
        /// Reads time, function name, string, float, integer and object reference id, in that
        /// order; messageOptions is not read.
        /// </summary>
        public AnimationEvent(PSSBinaryReader reader)
        {
            this.time = reader.ReadSingle();
            this.functionName = reader.ReadString();
            this.stringParameter = reader.ReadString();
            this.floatParameter = reader.ReadSingle();
            this.intParameter = reader.ReadInt32();
            this.objectReferenceParameter = reader.ReadInt32();
        }
    }
    
    /// <summary>
    /// Playback state of one clip in one Animation: its clock, speed, weight, fades, wrap mode and
    /// next event.
    /// </summary>
    public class AnimationState
    {
        public bool fadeIn=false;
        public bool fadeOut=false;
        
        public bool enabled;
        public float weight;
        public WrapMode wrapMode;
        /// <summary>
        /// The wrapped playback position passed to the clip; currentTime is the unwrapped clock it
        /// is derived from.
        /// </summary>
        public float time;
        public float speed;
        public float length;
        public int layer;
        public AnimationClip clip;
        public string name;
        public float targetWeight;
        public float startTargetWeight;
        /// <summary>
        /// Weight change per second, the reciprocal of the fade duration: a 0.25 second fade gives
        /// 4, reaching full weight after 0.25 seconds.
        /// </summary>
        public float fadeLen;
        public float currentTime;
        /// <summary>
        /// Index of the next clip event to fire; events before it have fired in this pass.
        /// </summary>
        public int eventIndex = 0;
        public Animation animation;
        
        /// <summary>
        /// Starts disabled at weight 0 and speed 1. A clip wrap mode of Default falls back to the
        /// Animation's, which the reader constructor has already read.
        /// </summary>
        public AnimationState(AnimationClip clip, Animation animation)
        {
            this.animation = animation;
            this.clip = clip;

            this.enabled = false;
            this.weight = 0.0f;
            this.wrapMode = clip.wrapMode;
            this.time = 0.0f;
            this.speed = 1.0f;
            this.length = clip.length;
            this.layer = 0;
            this.name = clip.name;
            
            if(this.wrapMode == WrapMode.Default)
            {
                this.wrapMode = animation.wrapMode;
            }
        }
        
        /// <summary>
        /// Playback backwards starts from the clip's end, forwards from zero.
        /// </summary>
        public void Rewind()
        {
            this.time = 0.0f;
            this.eventIndex = 0;
            if (this.speed<0) 
                this.currentTime=this.length;
            else
                this.currentTime=0;
        }
        
        public void Start()
        {
            this.Start(-1);
        }
        
        /// <summary>
        /// A negative blendTime starts at full weight. Otherwise weight fades in from 0 over
        /// blendTime seconds; blendTime 0 makes fadeLen infinite, so the first CalculateWeight
        /// clamps weight to 1. The clock resumes from time.
        /// </summary>
        public void Start(float blendTime)
        {
            if (blendTime < 0)
            {
                this.weight=1.0f;
                this.fadeIn = false;
            }
            else 
            {
                this.fadeIn = true;
                this.weight=0;
                this.fadeLen = 1/blendTime;
            }
            this.fadeOut = false;
            this.enabled = true; 
            this.currentTime=this.time;
            this.eventIndex = 0;
            // go to length or zero boundary
            if (speed<0 && FMath.Abs(this.currentTime) < 0.0001f) this.currentTime=this.length;
            else if (speed>0 && FMath.Abs(this.currentTime - this.length) < 0.0001f) this.currentTime=0;


            // Bound again on every start; targets already found are kept.
            this.clip.SetTargets(this.animation.owner, true);
            
        }
        
        /// <summary>
        /// Weight then falls to 0 over fadeLength seconds, and Update disables the state when it
        /// reaches 0.
        /// </summary>
        public void WeightFadeOut(float fadeLength)
        {
            this.fadeIn=false;
            this.fadeOut=true;
            this.fadeLen = 1/fadeLength;
        }
        
        public void Stop()
        {
            this.Rewind();
            this.enabled = false;
        }
        
        public void CalculateWeight()
        {
            if (this.fadeIn)
            {
                this.weight += Time.deltaTime*this.fadeLen;
                if (this.weight > 1.0f)
                {
                    this.weight = 1.0f;
                    this.fadeIn = false;
                }
            } else if (this.fadeOut)
            {
                this.weight -= Time.deltaTime*this.fadeLen;
                // Clamped to exactly 0 because Update ends a fade-out only on weight == 0.
                if (this.weight < 0) 
                {
                    this.weight = 0;
                }
            }
             
        }
        
        public void Sample(float time)
        {
            this.clip.SetTargets(this.animation.owner, true);
            this.clip.Update(time, 1.0f);
        }
        
        public void Pause()
        {
            this.enabled = false;
        }
        
        public void Resume()
        {
            this.enabled = true;
        }
        
        /// <summary>
        /// Per frame, in order: update weight, advance the clock by Time.deltaTime times speed, map
        /// it through the wrap mode, apply the clip, fire passed events, then finish if disabled.
        /// </summary>
        public void Update()
        {
            if(!this.enabled) return;
            
            this.CalculateWeight();
            
            float lastCurrentTime = currentTime;
            currentTime += Time.deltaTime*this.speed;
            switch(this.wrapMode)
            {
                // A Default that also was the Animation's wrap mode plays like Once.
                case WrapMode.Default:
                case WrapMode.Once:
                    this.time = this.currentTime;
                
                    // With length 2, speed 1, time 1.98 and a frame of 0.033, the clock reaches
                    // 2.013, so time clamps to 2 and the state disables. The clip is still applied
                    // at 2 and events at 2 still fire this frame.
                    if(this.speed > 0.0f && this.time > this.length)
                    {
                        this.time = this.length;
                        this.enabled = false;
                    }
                    else if(this.speed < 0.0f && this.time < 0.0f)
                    {
                        this.time = 0.0f;
                        this.enabled = false;
                    }  
                    break;
                
                // Holds the end value but never disables, so the state stays in playingStates
                // until stopped.
                case WrapMode.ClampForever:
                    if (currentTime > length) 
                        this.time = this.length;
                    else if (currentTime < 0) 
                        this.time = 0;
                    else
                        this.time = this.currentTime;
                    break;
                case WrapMode.Loop:
                    // With length 2, a clock going from 1.99 to 2.02 wraps to 0.02, and since 1.99
                    // > 0.02 the events start again.
                    this.time = FMath.Repeat(currentTime, 0, length);
                    // Each new pass fires the clip's events again.
                    if (FMath.Repeat(lastCurrentTime, 0, length) > this.time) this.eventIndex = 0;
                    break;
                case WrapMode.PingPong:
                    // One PingPong cycle, forward and back, lasts twice the length.
                    this.time = Helpers.PingPong(currentTime, this.length);
                    // Each new forward pass fires the clip's events again.
                    if (FMath.Repeat(lastCurrentTime, 0, length * 2) > FMath.Repeat(currentTime, 0, length * 2)) this.eventIndex = 0;
                    break;
            }

            // Targets are written before events fire, so event handlers see this frame's values.
            this.clip.Update(this.time, this.weight);
            
                if(this.speed>0 && this.clip.events != null)
                {
                    // Events must be sorted by time; the while loop fires every event passed since
                    // the last frame, so a long frame can fire several at once, and each fires
                    // once per pass; Rewind and each new Loop or PingPong pass reset eventIndex.
                    while(this.eventIndex < this.clip.events.Length && this.clip.events[this.eventIndex].time <= this.time)
                    {
                        this.animation.owner.OnAnimationEvent(this.clip.events[this.eventIndex]);
                        
                        this.eventIndex++;
                    }
                }

            // A fade-out ends the state only once weight has been clamped to exactly 0.
            if (this.fadeOut)
                if (this.weight == 0) this.enabled = false;
            
            // The state rewinds before the owner is told it finished, so a handler that plays the
            // clip again starts from the beginning.
            if (!this.enabled)
            {
                this.Rewind();
                this.animation.owner.OnAnimationClipFinished(this.clip);
            }
        }
        
        /// <summary>
        /// Sets the clock to t instead of advancing it, keeps the current weight, and fires events
        /// up to the new time. It runs no weight fade and no finish callback, and a Once clip past
        /// its end is disabled without a rewind. Loop and PingPong do not reset eventIndex here, so
        /// events fire once until Rewind or Start.
        /// </summary>
        public void SampleState(float t)
        {
            this.currentTime = t;
            switch(this.wrapMode)
            {
            case WrapMode.Default:
            case WrapMode.Once:
                this.time = this.currentTime;
                
                if(this.speed > 0.0f && this.time > this.length)
                {
                    this.time = this.length;
                    this.enabled = false;
                }
                else if(this.speed < 0.0f && this.time < 0.0f)
                {
                    this.time = 0.0f;
                    this.enabled = false;
                }  
                break;

            case WrapMode.ClampForever:
                if (currentTime > length) 
                    this.time = this.length;
                else if (currentTime < 0) 
                    this.time = 0;
                else
                    this.time = this.currentTime;
                break;
            case WrapMode.Loop:
                this.time = FMath.Repeat(currentTime, 0, length);
                break;
            case WrapMode.PingPong:
                this.time = Helpers.PingPong(currentTime, this.length);
                break;
            }
            this.clip.Update(this.time, this.weight);
            
                if(this.speed > 0 && this.clip.events != null)
                {
                    while(this.eventIndex < this.clip.events.Length && this.clip.events[this.eventIndex].time <= this.time)
                    {
                        this.animation.owner.OnAnimationEvent(this.clip.events[this.eventIndex]);
                        
                        this.eventIndex++;
                    }
                }
        }
    }
}
