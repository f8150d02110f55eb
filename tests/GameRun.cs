using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ShadowMapping.Tests
{
    public enum Pad { A, B, X, Y, Back, Guide, Start, LeftStick, RightStick, LeftShoulder, RightShoulder }

    public enum Axis { LeftX, LeftY, RightX, RightY, LeftTrigger, RightTrigger }

    /// <summary>
    /// The real game, made and run as Program does, on a thread of its own with a virtual game
    /// controller attached. MonoGame runs one game in a process, so each test runs in its own
    /// (ChildProcess). The game stops after each update until Step lets it go on, so the test
    /// reads and sets its fields between frames.
    /// </summary>
    sealed class GameRun : IDisposable
    {
        const string Sdl = "libSDL2-2.0.so.0";
        [DllImport(Sdl)] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport(Sdl)] static extern int SDL_JoystickDetachVirtual(int deviceIndex);
        [DllImport(Sdl)] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(Sdl)] static extern void SDL_JoystickUpdate();

        public readonly string SaveFolder;
        readonly string home;
        public ShadowMappingGame Game;
        public volatile bool Exited;

        readonly ManualResetEventSlim ended = new ManualResetEventSlim();
        readonly SemaphoreSlim updated = new SemaphoreSlim(0);
        readonly SemaphoreSlim proceed = new SemaphoreSlim(0);
        Exception failure;
        bool stopping;
        int padIndex;
        IntPtr pad;
        Action<GraphicsDevice> drawAction;

        public GameRun(string saveData = null)
        {
            // The storage stand-in keeps its containers under the user's local data folder.
            home = Path.Combine(Path.GetTempPath(), "shadowmapping-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            SaveFolder = Path.Combine(home, ContainerName());
            if (saveData != null)
            {
                Directory.CreateDirectory(SaveFolder);
                using (BinaryWriter writer = new BinaryWriter(File.Create(Path.Combine(SaveFolder, "savedata"))))
                {
                    writer.Write(saveData);
                }
            }

            new Thread(Run).Start();
            Wait();
        }

        // The container the game opens: in its IL, ldstr name, ldnull, ldnull, callvirt BeginOpenContainer.
        static string ContainerName()
        {
            Module module = typeof(ShadowMappingGame).Module;
            foreach (Type type in module.GetTypes())
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    byte[] il = method.GetMethodBody()?.GetILAsByteArray() ?? new byte[0];
                    for (int i = 0; i + 12 <= il.Length; i++)
                    {
                        if (il[i] == 0x72 && il[i + 5] == 0x14 && il[i + 6] == 0x14 && il[i + 7] == 0x6F
                            && module.ResolveMethod(BitConverter.ToInt32(il, i + 8)).Name == "BeginOpenContainer")
                        {
                            return module.ResolveString(BitConverter.ToInt32(il, i + 1));
                        }
                    }
                }
            }
            throw new InvalidOperationException("The game opens no save container.");
        }

        void Run()
        {
            try
            {
                using (ShadowMappingGame game = new ShadowMappingGame())
                {
                    Game = game;
                    PlugIn();
                    game.Components.Add(new Driver(game, this));
                    game.Run();
                }
            }
            catch (Exception e)
            {
                failure = e;
            }
            Exited = true;
            ended.Set();
            updated.Release();
        }

        sealed class Driver : DrawableGameComponent
        {
            readonly GameRun run;

            public Driver(Game game, GameRun run)
                : base(game)
            {
                this.run = run;
                DrawOrder = int.MaxValue;
            }

            public override void Update(GameTime gameTime)
            {
                if (run.stopping)
                {
                    Game.Exit();
                    return;
                }
                run.updated.Release();
                run.proceed.Wait();
            }

            public override void Draw(GameTime gameTime)
            {
                Action<GraphicsDevice> action = run.drawAction;
                run.drawAction = null;
                if (action != null)
                {
                    action(GraphicsDevice);
                }
            }
        }

        void Wait()
        {
            if (!updated.Wait(TimeSpan.FromSeconds(60)))
            {
                throw new TimeoutException("The game did not finish a frame.");
            }
            if (failure != null)
            {
                throw new Exception("The game failed.", failure);
            }
        }

        /// <summary>
        /// Lets the game run this many updates (each one 1/60 s of game time).
        /// </summary>
        public void Step(int frames = 1)
        {
            for (int i = 0; i < frames && !Exited; i++)
            {
                proceed.Release();
                Wait();
            }
        }

        /// <summary>
        /// Steps until the condition holds, or fails after the given number of frames.
        /// </summary>
        public void StepUntil(Func<bool> condition, int frames, string what)
        {
            for (int i = 0; i < frames; i++)
            {
                if (condition())
                {
                    return;
                }
                Step();
            }
            Assert.True(condition(), what);
        }

        /// <summary>
        /// Runs the action on the game's thread at the end of the next drawn frame, after the
        /// scene, the bloom and the particles and before the sprites on top.
        /// </summary>
        public void InDraw(Action<GraphicsDevice> action)
        {
            drawAction = action;
            StepUntil(() => drawAction == null, 60, "The game drew no frame.");
        }

        /// <summary>
        /// Where a point of the world is drawn on the screen, with the game's camera.
        /// </summary>
        public Point OnScreen(Vector3 position)
        {
            Vector3 screen = Game.GraphicsDevice.Viewport.Project(position, Get<Matrix>("projection"), Get<Matrix>("view"), Matrix.Identity);
            return new Point((int)screen.X, (int)screen.Y);
        }

        public Color Pixel(Point point)
        {
            return BackBuffer(new Rectangle(point.X, point.Y, 1, 1))[0];
        }

        public Color[] BackBuffer(Rectangle area)
        {
            Color[] pixels = new Color[area.Width * area.Height];
            InDraw(device => device.GetBackBufferData(area, pixels, 0, pixels.Length));
            return pixels;
        }

        public void Button(Pad button, bool down)
        {
            SDL_JoystickSetVirtualButton(pad, (int)button, (byte)(down ? 1 : 0));
            SDL_JoystickUpdate();
        }

        /// <summary>
        /// A stick or trigger as the game reads it: up and right are positive, and a trigger goes
        /// from 0, let go, to 1, pulled all the way.
        /// </summary>
        public void Stick(Axis axis, float value)
        {
            bool vertical = axis == Axis.LeftY || axis == Axis.RightY;
            bool trigger = axis == Axis.LeftTrigger || axis == Axis.RightTrigger;
            SDL_JoystickSetVirtualAxis(pad, (int)axis, (short)(trigger ? value * 65535 - 32768 : (vertical ? -value : value) * 32767));
            SDL_JoystickUpdate();
        }

        /// <summary>
        /// Holds the button down for a few frames, lets it go and steps on until the game has read
        /// the release.
        /// </summary>
        public void Press(Pad button, int frames = 2)
        {
            Button(button, true);
            Step(frames);
            Button(button, false);
            Step(2);
        }

        /// <summary>
        /// Tilts the stick all the way for a few frames and lets it go.
        /// </summary>
        public void Tilt(Axis axis, float value)
        {
            Stick(axis, value);
            Step(2);
            Stick(axis, 0);
            Step(2);
        }

        /// <summary>
        /// Steps until the menus' wait after a choice is over and they read the pad again.
        /// </summary>
        public void Settle()
        {
            StepUntil(() => Get<float>("wait") == 0, 60, "The menu did not settle.");
        }

        public void Unplug()
        {
            SDL_JoystickDetachVirtual(padIndex);
        }

        public void PlugIn()
        {
            padIndex = SDL_JoystickAttachVirtual(1, 6, 15, 0);
            pad = SDL_JoystickOpen(padIndex);
        }

        /// <summary>
        /// The title screen, with the maker logo's time cut short.
        /// </summary>
        public void ToTitle()
        {
            Set("maker_logo_life", 0f);
            StepUntil(() => Get<bool>("storege_select") && !Get<bool>("GameSaveRequested"), 60, "The title screen did not open.");
            Settle();
        }

        /// <summary>
        /// Stage 1 in play, as NEW GAME starts it, with the ready view over.
        /// </summary>
        public void ToPlay()
        {
            ToTitle();
            Press(Pad.A);
            Settle();
            Press(Pad.A);
            StepUntil(() => Get<bool>("main_screen") && Get<float>("ready_screen") == 0, 300, "Play did not start.");
        }

        /// <summary>
        /// From the title through LOAD on the mode select to the records, where stages are chosen.
        /// </summary>
        public void ToRecords()
        {
            Press(Pad.A);
            Settle();
            Tilt(Axis.LeftY, -1);
            Settle();
            Press(Pad.A);
            Assert.Equal(4, Get<int>("title_screen"));
            Settle();
        }

        /// <summary>
        /// A stage in play, chosen on the records screen as a player does, with the ready view over.
        /// </summary>
        public void ToStage(int stage)
        {
            ToTitle();
            Set("highstage", stage);
            ToRecords();
            for (int i = 1; i < stage; i++)
            {
                Tilt(Axis.LeftY, -1);
                Settle();
            }
            Press(Pad.A);
            StepUntil(() => Get<bool>("main_screen") && Get<float>("ready_screen") == 0, 300, "Play did not start.");
            Assert.Equal(stage, Get<int>("stage"));
        }

        static FieldInfo Field(string name)
        {
            FieldInfo field = typeof(ShadowMappingGame).GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic);
            Assert.True(field != null, "No field " + name);
            return field;
        }

        public T Get<T>(string name)
        {
            return (T)Field(name).GetValue(Game);
        }

        public void Set(string name, object value)
        {
            Field(name).SetValue(Game, value);
        }

        public object Call(string name, params object[] args)
        {
            return typeof(ShadowMappingGame).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Game, args);
        }

        /// <summary>
        /// The music cue the game's Player keeps.
        /// </summary>
        public Cue Music()
        {
            object player = Get<object>("player");
            return (Cue)player.GetType().GetField("bgm", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(player);
        }

        public static void SetTrialMode(bool trial)
        {
            typeof(Microsoft.Xna.Framework.GamerServices.Guide).GetProperty("IsTrialMode").SetValue(null, trial);
        }

        public void Dispose()
        {
            if (!Exited)
            {
                stopping = true;
                proceed.Release();
                ended.Wait(TimeSpan.FromSeconds(30));
            }
            if (Directory.Exists(home))
            {
                Directory.Delete(home, true);
            }
            SetTrialMode(true);
        }
    }
}
