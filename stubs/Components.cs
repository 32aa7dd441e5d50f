// Stand-in for Unity's physics, rendering, effects and sound components (Rigidbody, Collision,
// MeshRenderer, Material, ParticleSystem, Animator, Sprite, Texture2D, AudioSource, AudioClip):
// nothing is drawn or heard, the values are kept so that the game and its tests can read them.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    /// <summary>A body of mass 1 that moves under Physics.gravity and the forces given to it.</summary>
    public class Rigidbody : Component
    {
        public bool isKinematic;
        [NonSerialized] internal Vector3 velocity;
        [NonSerialized] Vector3 force, push;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            // Force and Acceleration add alike, and Impulse and VelocityChange alike, as for a
            // mass of 1; Unity divides Force and Impulse by the body's mass.
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) this.force += force;
            else push += force;
        }

        /// <summary>
        /// Applies the force in world axes, unlike Unity, which turns it by the body's rotation.
        /// </summary>
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => AddForce(force, mode);

        internal void Step(float dt)
        {
            velocity += push + (Physics.gravity + force) * dt;
            force = push = Vector3.zero;
            transform.position += velocity * dt;
        }
    }

    public class Collision
    {
        public Collision(GameObject other) { gameObject = other; }

        public GameObject gameObject { get; }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Vector2 mainTextureScale = new Vector2(1, 1);
        public Vector2 mainTextureOffset;

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            mainTextureScale = source.mainTextureScale;
            mainTextureOffset = source.mainTextureOffset;
        }
    }

    public class Renderer : Component
    {
        Material[] shared = new Material[0];
        [NonSerialized] bool instanced;

        /// <summary>The renderer's own copies of its materials, made once.</summary>
        public Material[] materials
        {
            get
            {
                if (!instanced) materials = shared;
                return shared.ToArray();
            }
            set
            {
                shared = value.Select(m => new Material(m)).ToArray();
                instanced = true;
            }
        }

        public Material material
        {
            get => materials[0];
            set => materials = new[] { value };
        }
    }

    public class MeshRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        public bool loop;
        internal float duration = 1f;
        public float startSpeed = 5f;
        public Color startColor = Color.white;
        public float gravityModifier;
        [NonSerialized] float elapsed;

        public bool isPlaying { get; private set; }

        public MainModule main => new MainModule(this);

        public void Play()
        {
            isPlaying = true;
            elapsed = 0;
        }

        public void Stop() => isPlaying = false;

        internal void Advance(float dt)
        {
            elapsed += dt;
            if (isPlaying && !loop && elapsed >= duration) isPlaying = false;
        }

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) { this.system = system; }

            public float startSpeed { get => system.startSpeed; set => system.startSpeed = value; }
            public Color startColor { get => system.startColor; set => system.startColor = value; }
            public float gravityModifier { get => system.gravityModifier; set => system.gravityModifier = value; }
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => bools[name] = value;

        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
    }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public float pitch = 1f;

        public bool isPlaying { get; private set; }

        /// <summary>The last clip played, by Play or PlayOneShot.</summary>
        public AudioClip lastClipPlayed { get; private set; }

        public void Play()
        {
            // Stays playing until Stop even for a clip that is not looping, whereas Unity stops on
            // its own at the clip's end.
            isPlaying = true;
            lastClipPlayed = clip;
        }

        public void Stop() => isPlaying = false;

        public void PlayOneShot(AudioClip clip) => lastClipPlayed = clip;
    }

    public class Texture2D : Object
    {
        readonly int width, height;
        readonly byte[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new byte[width * height * 4];
        }

        /// <summary>Copies the screen, which is blank: opaque black.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            // Ignores the source rectangle and destination and only sets every alpha to 255,
            // unlike Unity, which copies that region of the screen.
            for (int i = 3; i < pixels.Length; i += 4) pixels[i] = 255;
        }

        public void Apply() { }

        /// <summary>A PNG of the pixels: 8-bit RGBA, rows unfiltered, one zlib IDAT chunk.</summary>
        public byte[] EncodeToPNG()
        {
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new MemoryStream();
            header.Write(BigEndian(width));
            header.Write(BigEndian(height));
            header.Write(new byte[] { 8, 6, 0, 0, 0 });
            Chunk(png, "IHDR", header.ToArray());
            var data = new MemoryStream();
            using (var zlib = new ZLibStream(data, CompressionLevel.Fastest, true))
            {
                for (int y = 0; y < height; y++)
                {
                    zlib.WriteByte(0);
                    zlib.Write(pixels, y * width * 4, width * 4);
                }
            }
            Chunk(png, "IDAT", data.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte[] BigEndian(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

        static void Chunk(Stream png, string type, byte[] data)
        {
            byte[] body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            png.Write(BigEndian(data.Length));
            png.Write(body);
            png.Write(BigEndian((int)Crc(body)));
        }

        static uint Crc(byte[] bytes)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in bytes)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            return ~crc;
        }
    }
}
