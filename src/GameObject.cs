/*
 * A scene node read from a binary stream, linked by id through the shared object manager to its
 * parent, mesh, material and animation, where -1 means none. UpdateMatrix and RecalcMatrix turn
 * local position, rotation and scale into world matrices down the child hierarchy. Render draws
 * the mesh with the view-projection that the camera last published on the object manager.
 * Activation and renderer toggles register or unregister renderable objects with cameras through
 * the object manager. Start fires once, from SetActiveRecursively, and chooses the cull-face
 * winding from the world matrix.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace VelroNor
{
    public class GameObject : BaseObject
    {
        public bool active;
        public bool enabled;
        public bool rendererEnabled;
        public int transformId;
        public int rendererId;
        public int parentId;
        public int meshId;
        public int materialId;
        public int animationId;
        public int layer;
        public Vector3 localPosition;
        public Quaternion localRotation;
        public Vector3 localScale;
        public GameObject parent;
        public List<GameObject> children;
        public Dictionary<Type, MonoBehaviour> components;
        public Mesh mesh;
        public Material material;
        public Shader shader;
        public Animation animation;
        public VertexBuffer vertexBuffer;
        public Matrix4 localMatrix;
        public Matrix4 matrix;

        public bool _startFired;

        public Quaternion q1;
        public Quaternion q2;
        public float pos;

        public event AnimationClipFinishedDelegate clipFinishedDelegate;
        public event AnimationClipEventDelegate clipEventDelegate;

        /// <summary>
        /// Two back-face culling states with opposite winding; Start picks one into
        /// currentCullFace, and Render applies it.
        /// </summary>
        protected static CullFace normalCullface = new CullFace(CullFaceMode.Back, CullFaceDirection.Cw);
        protected static CullFace inverseCullface = new CullFace(CullFaceMode.Back, CullFaceDirection.Ccw);
        public CullFace currentCullFace;
        
        protected GraphicsContext graphics;
        protected ObjectManager objectManager;

        public GameObject(string name) : base(name)
        {
            objectManager = ObjectManager.Instance;
            children = new List<GameObject>();
        }

        /// <summary>
        /// Reads fields in a fixed serialized order and resolves the referenced ids immediately, so
        /// the referenced objects must already be registered. Objects without a parent are
        /// registered as roots. The object is stored under its transform id, and also under its
        /// renderer id when present, so both ids resolve to it.
        /// </summary>
        public GameObject(PSSBinaryReader reader) : base(reader)
        {
            objectManager = ObjectManager.Instance;
            localPosition = reader.ReadVector3();
            localRotation = reader.ReadQuaternion();
            localScale = reader.ReadVector3();
            layer = reader.ReadInt32();
            active = reader.ReadBoolean();
            enabled = reader.ReadBoolean();
            transformId = reader.ReadInt32();
            rendererId = reader.ReadInt32();
            parentId = reader.ReadInt32();
            meshId = reader.ReadInt32();
            materialId = reader.ReadInt32();
            animationId = reader.ReadInt32();
            rendererEnabled = reader.ReadBoolean();
            if (parentId != -1)
            {
                parent = objectManager.GetObject<GameObject>(parentId);
                parent.AddChild(this);
            }
            if (meshId != -1)
            {
                mesh = objectManager.GetObject<Mesh>(meshId);
            }
            if (materialId != -1)
            {
                material = objectManager.GetObject<Material>(materialId);
                shader = material.shader;
				material.gameObject = this;
				if (mesh != null) {
					// Builds the vertex buffer with the geometry layout that the material's shader
					// requires; the buffer exists only when both a mesh and a material are
					// present.
					vertexBuffer = mesh.CreateBuffer (shader.GetRequiredGeometry());
					if (shader.shaderType == ShaderType.VertexLit) {
						// Writes a fixed normalized vector into uniform slot 1 of the shared
						// shader program: (1, -0.5, -0.3) has length about 1.158 and becomes about
						// (0.864, -0.432, -0.259).
						Vector3 v = new Vector3 (1.0f, -0.5f, -0.3f);
						v = v.Normalize();
						shader.program.SetUniformValue (1, ref v);
					} else if (shader.shaderType == ShaderType.VertexLightningColor) {
						Vector3 v = new Vector3 (1.0f, -0.5f, -0.3f);
						v = v.Normalize();
						shader.program.SetUniformValue (1, ref v);
					}
				}
			}
			if (animationId != -1) {
				animation = objectManager.GetObject<Animation> (animationId);
				animation.owner = this;
			}
			if (parent == null) objectManager.AddRootGameObject(this);
			children = new List<GameObject> ();
			components = new Dictionary<Type, MonoBehaviour> ();
			if (rendererId != -1) objectManager.AddObject (rendererId, this);
			objectManager.AddObject (transformId, this);

			graphics = Game.graphics;
			_startFired = false;

		}

		/// <summary>
		/// Swaps only the material and shader; the vertex buffer and any render-queue membership
		/// stay as they were.
		/// </summary>
		public void SetMaterial(Material mat){
			material = mat;
			shader = material.shader;
		}

        /// <summary>
        /// Detaches the child from its previous parent first, so a child appears in at most one
        /// children list.
        /// </summary>
        public void AddChild(GameObject child)
        {
            if (child.parent != null) child.parent.RemoveChild(child);
            
            child.parent = this;
            children.Add(child);
        }

        public void RemoveChild(GameObject child)
        {
            children.Remove(child);
            child.parent = null;
        }

        public void OnAnimationClipFinished(AnimationClip clip)
        {
            if (clipFinishedDelegate != null) clipFinishedDelegate(clip);
        }

        public void OnAnimationEvent(AnimationEvent evt)
        {
            if (clipEventDelegate != null) clipEventDelegate(evt);
        }

        //Update function
        public virtual void Update() { }

        public virtual void InternalUpdate()
        {
            if (animation != null) animation.Update();
        }

        public virtual void LateUpdate() { }

        /// <summary>
        /// World matrix is parent times local. An inactive object skips itself and its whole
        /// subtree, so those matrices keep their last values.
        /// </summary>
        public virtual void UpdateMatrix(ref Matrix4 parent)
        {
            if (!active) return;
            Matrix4.Transformation(ref localPosition, ref localRotation, ref localScale, out localMatrix);

            parent.Multiply(ref localMatrix, out matrix);

            for (int i = 0; i < children.Count; i++)
                children[i].UpdateMatrix(ref matrix);
        }

        public Vector3 Position
        {
            get
            {
                // Translation part of the world matrix, which is the world-space position.
                return new Vector3(matrix.M41, matrix.M42, matrix.M43);
            }
        }

        /// <summary>
        /// Recomputes one subtree on its own: a root uses its local matrix as world, and otherwise
        /// the parent's current world matrix is used.
        /// </summary>
        public virtual void RecalcMatrix()
        {
            if (!active) return;
            Matrix4.Transformation(ref localPosition, ref localRotation, ref localScale, out localMatrix);
            if (parent != null)
                parent.matrix.Multiply(ref localMatrix, out matrix);
            else matrix = localMatrix;

            for (int i = 0; i < children.Count; i++)
                children[i].UpdateMatrix(ref matrix);
        }

        public void Dump(string indent)
        {
            Console.WriteLine(indent + "[GameObject] \"" + name + "\"" + " POS " +
                "[" + localPosition.X + "," + localPosition.Y + "," + localPosition.Z + "]" +
                " ROT [" + localRotation.X + "," + localRotation.Y + "," + localRotation.Z + "," + localRotation.W + "]" +
                " SCALE [" + localScale.X + "," + localScale.Y + "," + localScale.Z + "]" +
                ", WORLD POS [" + matrix.M41 + "," + matrix.M42 + "," + matrix.M43 + "]" +
                " AC " + active + " EN " + enabled + " RENEN " + rendererEnabled);
            if (animation != null)
                animation.Dump(indent);
            if (material != null)
                material.Dump(indent);

        }
        
        public bool canRender
        {
            get {
                // Objects are registered with cameras only when this holds. OnLeave clearing the
                // vertex buffer makes it false.
                return (mesh != null && material != null && vertexBuffer != null);
            }
        }

        public bool isRendererEnabled
        {
            get
            {
                return (active && rendererEnabled);
            }
        }

        public bool IsRenderable
        {
            get
            {
                return (isRendererEnabled && canRender);
            }
        }

        public bool IsPlayingAnimation {
            get {
                // Reads the animation directly, so use it only on objects that have one.
                return animation.isPlaying && animation.enabled && active && enabled;
            }
        }

        protected Matrix4 _mat;

        public virtual void Render()
        {
            objectManager.UseMaterial (material);
			// Model-view-projection is the camera's published world-to-clip matrix times this
			// object's world matrix. It is stored in uniform slot 0.
			objectManager.currentWorldToCameraMatrix.Multiply (ref matrix, out _mat);

			shader.program.SetUniformValue (0, ref _mat);
			
            graphics.SetVertexBuffer (0, vertexBuffer);

            // Changes the cull state only when it differs from what the context already has.
            CullFace currentFace = graphics.GetCullFace ();
            if (currentFace.Direction != currentCullFace.Direction || currentFace.Mode != currentCullFace.Mode)
                graphics.SetCullFace (currentCullFace);
            
			graphics.DrawArrays (mesh.drawMode, 0, mesh.triangleCount);
        }

        public virtual void OnAnimationMessage(AnimationEvent animationEvent) {}

        public virtual void OnMessage(string name, object obj) {}

        /// <summary>
        /// A negative determinant means an odd number of mirrored axes, for example scale (-1, 1,
        /// 1) gives -1. That reverses triangle winding, so the opposite winding is selected to keep
        /// back-face culling correct.
        /// </summary>
        public virtual void Start() {
            if (matrix.Determinant() < 0.0f)
            {
                currentCullFace = inverseCullface;
            } else {
                currentCullFace = normalCullface;
            }
            if (animation != null) animation.Start();
        }

        public virtual void OnLeave() {
            vertexBuffer = null;
        }

        /// <summary>
        /// Sets this object's state before its children's. Start runs at most once per object, the
        /// first time it ends up active.
        /// </summary>
        public void SetActiveRecursively(bool state)
        {
            SetActiveEnabled(state);
            if (active && !_startFired)
            {
                _startFired = true;
                Start();
            }
                
            for (int i = 0; i < children.Count; i++)
            {
                children[i].SetActiveRecursively(state);
            }
        }

        /// <summary>
        /// Does nothing if the state is unchanged, and registers only objects that canRender. The
        /// object is added to cameras only when it is also active, and removed whenever the
        /// renderer is turned off.
        /// </summary>
        public void SetRendererEnabled(bool state)
        {
            if (rendererEnabled == state) return;

            rendererEnabled = state;
            if (!canRender) return;
            if (rendererEnabled && isRendererEnabled)
                objectManager.TryAddGameObjectToCamera(this);
            else if (!rendererEnabled) objectManager.TryRemoveGameObjectFromCamera(this);
        }

        /// <summary>
        /// Same rules as SetRendererEnabled for the active flag: the object is added only when the
        /// renderer is also enabled, and removed whenever it becomes inactive.
        /// </summary>
        public void SetActiveEnabled(bool state)
        {
            if (active == state) return;

            active = state;
            if (!canRender) return;
            if (active && isRendererEnabled)
                objectManager.TryAddGameObjectToCamera(this);
            else if (!active) objectManager.TryRemoveGameObjectFromCamera(this);
        }

        /// <summary>
        /// Looks up by exact type, so a component stored under a base or derived type is not found
        /// here.
        /// </summary>
        public T GetComponent<T> () where T: MonoBehaviour
        {
            MonoBehaviour c = null;
            if (components.TryGetValue (typeof(T), out c)) {
                return c as T;
            }

            return null;
        }

        /// <summary>
        /// Scans all components and returns the first one assignable to T, in dictionary
        /// enumeration order, or null.
        /// </summary>
        public T FindComponent<T> () where T : class
        {
            foreach (var item in components) {
                if (item.Value is T)
                    return  item.Value as T;    
            }
            return null;
        }

        public void Invoke(InvokeDelegate method, float time) {
        }
    }

}
