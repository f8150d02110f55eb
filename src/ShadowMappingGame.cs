/*
 * Holds the state of a shadow-mapped 3D game and sets up its rendering, content and audio. The
 * constructor sets a 1280x720 back buffer and a perspective projection. It also registers seven
 * particle systems with rising draw orders plus a bloom component, and lays out per-model
 * translations. LoadContent then loads models, sounds and textures, precomputes bone transforms
 * and creates the square shadow map target. Most game objects live in fixed-size parallel arrays,
 * one group per kind of object, so their capacities are fixed by the field declarations here.
 * Pausing uses two flags that tell a user pause from one started by the Guide, and UpdateBGM picks
 * the background track from hp, miss and ending_screen, holding a restart back through the wait
 * field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using Particles3DSample;
using BloomPostprocess;
using ShadowMapping;


namespace ShadowMapping
{
    public partial class ShadowMappingGame : Microsoft.Xna.Framework.Game
    {
        bool gamekaishi_ok;
        
        /// <summary>
        /// Width and height in texels of the square shadow map render target created in
        /// LoadContent; at 2048 with one 4-byte float per texel the color surface alone takes
        /// 2048*2048*4 bytes, about 16 MB.
        /// </summary>
        private const int shadowMapWidthHeight = 2048;
        /// <summary>
        /// Requested back buffer size; the constructor also divides these to get the projection's
        /// aspect ratio, so the projection follows whatever size is set here.
        /// </summary>
        private const int windowWidth = 1280;
        private const int windowHeight = 720;

        /// <summary>
        /// Created during field initialization, before the constructor body runs; UpdateBGM pauses
        /// and starts tracks through it.
        /// </summary>
        private Player player = new Player("sound");
        
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        Texture2D sprite;
        Texture2D ascii;
        Texture2D title;
        Texture2D pad;
        Texture2D pad_stick;

        Texture2D target_list;
        Texture2D help1;
        Texture2D maker_logo;

        /// <summary>
        /// Parallel arrays: each group shares one length (2 here, 15 for the yazirushi arrays), so
        /// a single index addresses the same slot in every array of its group.
        /// </summary>
        Vector3[] sgu_pos = new Vector3[2];
        bool[] sgu_show = new bool[2];
        float[] sgu_r = new float[2];

        Vector3[] yazirushi_pos = new Vector3[15];
        bool[] yazirushi_show = new bool[15];
        float[] yazirushi_rot = new float[15];


        bool titleupdown;
        int select_titlemenu;
        int title_screen = 1;
        SpriteFont font;

        Vector2 get1up_pos = new Vector2(0, 0);

        BloomComponent bloom;
        int bloomSettingsIndex;
        int bgm_no;
        bool bgmon;

        IAsyncResult result;

        
        bool GameSaveRequested;
        bool storege_select;

        string path;
        StorageDevice device;
        


        bool saveok;

        float hanyo_rot;
        float hanyo_rot_hi;
        bool yazirushi_open;
        float show_get1up;


        /// <summary>
        /// Read once, when the instance is constructed, from the first controller.
        /// </summary>
        GamePadState gpState = GamePad.GetState(PlayerIndex.One);
        int ActiveGP = 0;
        bool paused = false;
        bool pausedForGuide = false;

        int stage = 1;
        int highstage = 1;

        float pausetime;

        float onoff_timer;
        bool onoff;
        float onoff_hi_timer;
        bool onoff_hi;
        float wait;

        Vector3 cameraPosition = new Vector3(0, 70, -100);
        /// <summary>
        /// Unit length: .4472136 squared is about 0.2 and .8944272 squared about 0.8, summing to 1;
        /// it is the direction (0, -1, 2) divided by the square root of 5.
        /// </summary>
        Vector3 cameraForward = new Vector3(0, -.4472136f, .8944272f);
        BoundingFrustum cameraFrustum = new BoundingFrustum(Matrix.Identity);


        Vector3 cameraRight;
        Vector3 flatFront;

        bool ziki_show = true;

        Vector2 syojun_pos = Vector2.Zero;
        Vector2 syojun_pos_b = Vector2.Zero;

        Vector3 syojun_vec3 = Vector3.Zero;
        Vector3 syojun_vec3_base = Vector3.Zero;

        /// <summary>
        /// Four slots for gates; the hp arrays below use ten slots, shared by index across the
        /// group.
        /// </summary>
        Vector3[] gate_pos = new Vector3[4];
        float[] gate_rot = new float[4];

        bool[] hp_show = new bool[10];
        float[] hp_point = new float[10];
        Vector2[] hp_pos = new Vector2[10];
        int[] hp_who = new int[10];
        float[] hp_life = new float[10];

        bool main_screen;
        float ready_screen;
        float target_dest;
        int zanki = 4;
        int target_dest1or2;
        float title_menuscroll;

        int hp = 3;
        int hpmax = 3;

        int option_vol = 4;


        int[] bestscore = new int[8];
        int[] besttime = new int[8];

        int clear_screen;

        Vector3[] powerup_pos = new Vector3[8];
        float[] powerup_show = new float[8];
        int[] powerup_syurui = new int[8];

        /// <summary>
        /// Sized by ModelFilenames.Length so that entry i of models, modelAbsoluteBoneTransforms
        /// and modelWorldTransforms all belong to the same file; the inner bone arrays are
        /// allocated in LoadContent once bone counts are known.
        /// </summary>
        Model[] models = new Model[ModelFilenames.Length];        
        Matrix[][] modelAbsoluteBoneTransforms = new Matrix[ModelFilenames.Length][];
        Matrix[] modelWorldTransforms = new Matrix[ModelFilenames.Length];

        /// <summary>
        /// Three magenta vertices, all starting at the origin; only their colors are fixed here.
        /// </summary>
        VertexPositionColor[] pickedTriangle =
        {
            new VertexPositionColor(Vector3.Zero, Color.Magenta),
            new VertexPositionColor(Vector3.Zero, Color.Magenta),
            new VertexPositionColor(Vector3.Zero, Color.Magenta),
        };

        bool ending_screen;
        float maker_logo_life = 0.001f;

        float timer;

        SoundEffect se_damage;
        SoundEffect se_destruction;
        SoundEffect se_enter;
        SoundEffect se_cansel;
        SoundEffect se_hit;
        SoundEffect se_powerup;
        SoundEffect se_miss;
        SoundEffect se_select;
        SoundEffect se_shoot;
        SoundEffect se_shoot_b;
        SoundEffect se_teki_shoot;
        SoundEffect se_kabe_shoot;
        SoundEffect se_jump;


        List<Projectile> projectiles = new List<Projectile>();


        ParticleSystem explosionParticles;
        ParticleSystem explosionSmokeParticles;
        ParticleSystem projectileTrailParticles;
        ParticleSystem smokePlumeParticles;
        ParticleSystem shootsmokeParticles;
        ParticleSystem fireParticles;
        ParticleSystem flashlightParticles;


        TimeSpan timeToNextProjectile = TimeSpan.Zero;
        Random random = new Random();


        int score;
        int high;
        int stage_hanyo;
        Clear_Target clear_target;
        int comp_target1;
        int comp_target2;
        int teki_hikou_totalcount;
        int teki_ground_totalcount;
        float miss;
        int sgu;
        float dmgtime;
        float gameover;

        float jump_fg;
        float cleartime;
        
        int encount_count;
        float encount_timer;

        int stagescore;
        int view_stagescore;

        int view_cleartime;

        int shot_powerup;

        Matrix viewMatrix;
        Matrix projectionMatrix;

        string pickedModelName;

        BasicEffect lineEffect;

        bool testmode1;

        Model gridModel;
        Model boxModel;
        Model testModel;
        Model test2Model;
        Model test3Model;
        Model test4Model;
        Model test_model;
        Model ground_shot;
        Model storm;
        Model sg_unit;
        Model yazirushi;
        Model gate_sky;
        Model gate_center_sky;
        Model sky;
        Model sky2;
        Model startpoint;
        /// <summary>
        /// Five slots; LoadContent fills each one with the same asset name, and since the content
        /// manager caches assets by name, every entry refers to the same loaded model.
        /// </summary>
        Model[] teki_model = new Model[5];

        int[] stage_teki = new int[5];
               

        Vector3 testpos = new Vector3(0, 50, 0);

        Vector3 model_pos = new Vector3(0, 0, 0);

        /// <summary>
        /// Thirty-slot groups: each tama array shares one index per slot, and the teki_tama group
        /// below uses the same count.
        /// </summary>
        Vector3[] tama_pos = new Vector3[30];
        Vector3[] tama_muki = new Vector3[30];

        bool[] tama_show = new bool[30];
        float[] tama_life = new float[30];
        float[] tama_lifemax = new float[30];
        Vector3[] tama_dis = new Vector3[30];
        bool[] tama_dis_check = new bool[30];
        float[] tama_rot = new float[30];
        bool[] tama_ground_type = new bool[30];

        Vector3[] storm_pos = new Vector3[12];
        float[] storm_size = new float[12];
        float[] storm_life = new float[12];
        bool[] storm_show = new bool[12];

        

        Vector3[] teki_tama_pos = new Vector3[30];
        Vector3[] teki_tama_muki = new Vector3[30];

        bool[] teki_tama_show = new bool[30];
        float[] teki_tama_life = new float[30];
        Vector3[] teki_tama_dis = new Vector3[30];
        bool[] teki_tama_dis_check = new bool[30];

        /// <summary>
        /// Forty-slot group: every teki array shares this length, so index i describes one enemy
        /// slot across all of them, including teki_Right, teki_speed, teki_modelno, teki_no and
        /// teki_movetype further down.
        /// </summary>
        Vector3[] teki_pos = new Vector3[40];
        float[] teki_posYbk = new float[40];
        Vector3[] teki_muki = new Vector3[40];
        int[] teki_moveptn = new int[40];
        Vector3[] teki_shoot_muki = new Vector3[40];
        bool[] teki_show = new bool[40];
        int[] teki_life = new int[40];
        int[] teki_lifemax = new int[40];
        float[] teki_Y_rot = new float[40];
        bool[] teki_shoot = new bool[40];
        float[] teki_shoot_waittime = new float[40];
        float[] teki_shoot_waittimemax = new float[40];
        float[] teki_nowmoving = new float[40];
        int[] teki_kinshi_moveptn = new int[40];
        float[] teki_kinshi_time = new float[40];
        float[] teki_damage = new float[40];
        float[] teki_intersection = new float[40];
        float[] teki_zibaku_time = new float[40];
        int[] teki_zibaku_count = new int[40];
        float[] teki_zibaku_timeALL = new float[40];
        float[] teki_waveeffect = new float[40];
        float[] teki_rotate = new float[40];
        float[] teki_hanyo_1 = new float[40];
        float[] teki_hanyo_2 = new float[40];
        float[] teki_hanyo_3 = new float[40];

        float ziki_hane_rot;
        Vector3 ziki_hane_pos;
        float kaiten_plus;


        Vector3[] teki_Right = new Vector3[40];
        Vector3[] teki_Right_bk = new Vector3[40];

        float[] teki_speed = new float[40];
        int[] teki_modelno = new int[40];
        int[] teki_no = new int[40];
        int[] teki_movetype = new int[40];

        /// <summary>
        /// Sixteen slots each for the explosion and flashlight groups.
        /// </summary>
        Vector3[] explosion_pos = new Vector3[16];
        bool[] explosion_show = new bool[16];
        float[] explosion_life = new float[16];

        int[] flashlight_pos = new int[16];
        bool[] flashlight_show = new bool[16];
        float[] flashlight_life = new float[16];

        Model teki_tama;
        Model zidan;
        Model fade;
        Model powerup0_3;
        Model powerup0_5;
        Model powerup1_3;
        Model powerup1_5;
        Model powerup2_3;
        Model powerup2_5;
        Model powerup_sgu;
        Model energy;
        Model oneup;

        Matrix turnMatrix = Matrix.Identity;

        Vector3 test_cross_pos = Vector3.Zero;

        // Set the position of the model in world space, and set the rotation.
        float model_Y_rot = 0;
        float model_X_rot = 0;
        float model_Z_rot = 0;

        int katamukiLR;
        int katamukiUD;

        float teki_tama_rotate;
        bool damage_effect;
        bool tama_light;
        float anglecheck;

        float shoot_waittime;
        float shoot_waittime_b;

        bool syojun_pos_set;

        bool debugtest;

        float turn;


        Vector3 testmode1_vec = Vector3.Zero;
        Vector3 testmode1_vecb = Vector3.Zero;
        Vector3 testmode1_vecc = Vector3.Zero;
        Vector3 testmode1_vecd = Vector3.Zero;
        Vector3 testmode1_vece = Vector3.Zero;
        Vector3 testmode1_vecf = Vector3.Zero;
        Vector3 testmode1_vecg = Vector3.Zero;
        Vector3 testmode1_vech = Vector3.Zero;
        Vector3 testmode1_veci = Vector3.Zero;
        Vector3 testmode1_vecj = Vector3.Zero;
        // A vector specifying the direction to the light.
        Vector3 lightDir = new Vector3(-1.0f / 3.0f, 0.2f, 2.0f / 3.0f);

        // Shadow maps are rendered to this target.
        RenderTarget2D shadowRenderTarget;

        // These matrices are used for rendering shadow maps and standard rendering.
        Matrix world;
        Matrix view;
        Matrix projection;
        Matrix lightViewProjection;

        /// <summary>
        /// Runs before LoadContent; components added here are initialized and loaded by the
        /// framework together with the game.
        /// </summary>
        public ShadowMappingGame()
        {
            graphics = new GraphicsDeviceManager(this);
            // Required for Guide.IsVisible, which checkPauseGuide polls.
            Components.Add(new GamerServicesComponent(this));
            Content.RootDirectory = "Content";

            graphics.PreferredBackBufferWidth = windowWidth;
            graphics.PreferredBackBufferHeight = windowHeight;

            // Casting before dividing matters: integer 1280/720 would be 1 and squash the picture,
            // while as floats the ratio is about 1.778.
            float aspectRatio = (float)windowWidth / (float)windowHeight;
            // 45-degree vertical field of view; geometry nearer than 1 or farther than 3000 units
            // is clipped, and depth precision is spread over that range.
            projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, aspectRatio, 1.0f, 3000.0f);

            explosionParticles = new ExplosionParticleSystem(this, Content);
            explosionSmokeParticles = new ExplosionSmokeParticleSystem(this, Content);
            projectileTrailParticles = new ProjectileTrailParticleSystem(this, Content);
            smokePlumeParticles = new SmokePlumeParticleSystem(this, Content);
            fireParticles = new FireParticleSystem(this, Content);
            shootsmokeParticles = new ShootSmokeParticleSystem(this, Content);
            flashlightParticles = new FlashLightParticleSystem(this, Content);

            // Components with a lower DrawOrder are drawn first, so smoke plumes are drawn before
            // the other particle systems and flashlight particles after all of them.
            smokePlumeParticles.DrawOrder = 100;
            explosionSmokeParticles.DrawOrder = 200;
            projectileTrailParticles.DrawOrder = 300;
            explosionParticles.DrawOrder = 400;
            fireParticles.DrawOrder = 500;
            shootsmokeParticles.DrawOrder = 600;
            flashlightParticles.DrawOrder = 700;

            Components.Add(explosionParticles);
            Components.Add(explosionSmokeParticles);
            Components.Add(projectileTrailParticles);
            Components.Add(smokePlumeParticles);
            Components.Add(fireParticles);
            Components.Add(shootsmokeParticles);
            Components.Add(flashlightParticles);

            // Added as a component like the particle systems, so the framework updates and draws
            // it without explicit calls from this class.
            bloom = new BloomComponent(this);
            Components.Add(bloom);

            // projectionMatrix takes a copy of the same perspective matrix; Matrix is a value
            // type, so later changes to one do not affect the other.
            projectionMatrix = projection;

            // Spaces the models one unit apart along X around the middle; integer division of the
            // length means 5 models get offsets -2 to 2, and 4 models get -2, -1, 0, 1.
            for (int i = 0; i < modelWorldTransforms.Length; i++)
            {
                float offsetX = i - modelWorldTransforms.Length / 2;
                modelWorldTransforms[i] = Matrix.CreateTranslation(new Vector3(offsetX, 0, 0));
            }
        }

        /// <summary>
        /// Called by the framework once the graphics device exists, which the SpriteBatch, render
        /// target and BasicEffect created here all require.
        /// </summary>
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = Content.Load<SpriteFont>("Font");

            gridModel = Content.Load<Model>("stage_floor1");
            boxModel = Content.Load<Model>("stage_box1");
            testModel = Content.Load<Model>("tama");
            test2Model = Content.Load<Model>("tama2");
            test3Model = Content.Load<Model>("tama3");
            test4Model = Content.Load<Model>("tama4");
            test_model = Content.Load<Model>("test_model");
            ground_shot = Content.Load<Model>("ground_shot");
            storm = Content.Load<Model>("storm");
            sg_unit = Content.Load<Model>("sg_unit");
            sky = Content.Load<Model>("sky");
            sky2 = Content.Load<Model>("sky2");
            yazirushi = Content.Load<Model>("yazirushi");
            gate_sky = Content.Load<Model>("gate_sky");
            gate_center_sky = Content.Load<Model>("gate_center_sky");
            startpoint = Content.Load<Model>("startpoint");

            for (int i = 0; i < teki_model.Length; i++)
            {
                teki_model[i] = Content.Load<Model>("teki3");
            }

            teki_tama = Content.Load<Model>("teki_tama");
            zidan = Content.Load<Model>("zidan");
            fade = Content.Load<Model>("fade");
            powerup0_3 = Content.Load<Model>("powerup0_3");
            powerup0_5 = Content.Load<Model>("powerup0_5");
            powerup1_3 = Content.Load<Model>("powerup1_3");
            powerup1_5 = Content.Load<Model>("powerup1_5");
            powerup2_3 = Content.Load<Model>("powerup2_3");
            powerup2_5 = Content.Load<Model>("powerup2_5");
            powerup_sgu = Content.Load<Model>("powerup_sgu");
            energy = Content.Load<Model>("energy");
            oneup = Content.Load<Model>("oneup");

            se_cansel = Content.Load<SoundEffect>("se_cansel");
            se_damage = Content.Load<SoundEffect>("se_damage");
            se_destruction = Content.Load<SoundEffect>("se_destruction");
            se_enter = Content.Load<SoundEffect>("se_enter");
            se_hit = Content.Load<SoundEffect>("se_hit");
            se_kabe_shoot = Content.Load<SoundEffect>("se_kabe_shoot");
            se_miss = Content.Load<SoundEffect>("se_miss");
            se_select = Content.Load<SoundEffect>("se_select");
            se_shoot = Content.Load<SoundEffect>("se_shoot");
            se_shoot_b = Content.Load<SoundEffect>("se_shoot_b");
            se_teki_shoot = Content.Load<SoundEffect>("se_teki_shoot");
            se_powerup = Content.Load<SoundEffect>("se_powerup");
            se_jump = Content.Load<SoundEffect>("se_jump");

            // Presets the first three of the eight power-up slots with positions and kinds 1, 2
            // and 3; only slot 0 starts with a nonzero show value, and slots 3 to 7 keep default
            // zeros.
            powerup_pos[0] = new Vector3(100, 100, 50);
            powerup_show[0] = 0.001f;
            powerup_syurui[0] = 1;

            powerup_pos[1] = new Vector3(-100, 100, -150);
            powerup_show[1] = 0;
            powerup_syurui[1] = 2;

            powerup_pos[2] = new Vector3(150, 100, 150);
            powerup_show[2] = 0;
            powerup_syurui[2] = 3;

            // CopyAbsoluteBoneTransformsTo needs an array at least as long as the bone count,
            // hence sizing it from Bones.Count; each entry then holds a bone's transform relative
            // to the model root, computed once here instead of every frame.
            for (int i = 0; i < ModelFilenames.Length; i++)
            {
                models[i] = Content.Load<Model>(ModelFilenames[i]);
                modelAbsoluteBoneTransforms[i] = new Matrix[models[i].Bones.Count];
                models[i].CopyAbsoluteBoneTransformsTo(modelAbsoluteBoneTransforms[i]);
            }

            // No mipmaps; SurfaceFormat.Single stores one 32-bit float per texel, which suits
            // depth values, and Depth24 gives the shadow pass its own depth buffer.
            shadowRenderTarget = new RenderTarget2D(graphics.GraphicsDevice,
                                                    shadowMapWidthHeight,
                                                    shadowMapWidthHeight,
                                                    false,
                                                    SurfaceFormat.Single,
                                                    DepthFormat.Depth24);

            sprite = Content.Load<Texture2D>("sprite1");
            ascii = Content.Load<Texture2D>("ascii");
            title = Content.Load<Texture2D>("title");
            pad = Content.Load<Texture2D>("pad");
            pad_stick = null;
            target_list = Content.Load<Texture2D>("target_list");
            help1 = Content.Load<Texture2D>("help1");
            maker_logo = Content.Load<Texture2D>("maker_logo");

            // With VertexColorEnabled the effect takes each vertex's own color, as in
            // VertexPositionColor data, instead of one diffuse color for the whole draw.
            lineEffect = new BasicEffect(graphics.GraphicsDevice);
            lineEffect.VertexColorEnabled = true;
        }

        /// <summary>
        /// Passing false marks a pause caused by the Guide, which checkPauseGuide alone will lift.
        /// </summary>
        private void BeginPause(bool UserInitiated)
        {
            paused = true;
            pausedForGuide = !UserInitiated;
        }

        /// <summary>
        /// Clears both flags, so a later Guide pause starts from a clean state.
        /// </summary>
        private void EndPause()
        {
            pausedForGuide = false;
            paused = false;
        }

        /// <summary>
        /// Polled to mirror the Guide: opening it pauses a running game, and closing it resumes
        /// only a pause the Guide caused. Example: a user pause, then the Guide opening and
        /// closing, stays paused because pausedForGuide is false.
        /// </summary>
        private void checkPauseGuide()
        {
            if (!paused && Guide.IsVisible)
            {
                BeginPause(false);
            }
            else if (paused && pausedForGuide && !Guide.IsVisible)
            {
                EndPause();
            }
        }

        /// <summary>
        /// bgm_no selects the track: 1 plays bgm_main, 3 plays bgm_pinch, 0 plays nothing. Each
        /// rule that fires pauses the current track, clears bgmon and sets wait to a small nonzero
        /// value; the last block restarts music only when bgmon is false and wait is back at
        /// exactly 0.
        /// </summary>
        private void UpdateBGM()
        {
            // The bgm_no != 1 check keeps this from re-firing on every call once track 1 is
            // chosen.
            if (hp == 2 && bgm_no != 1 && !ending_screen)
            {
                bgmon = false;
                player.PauseBGM();
                bgm_no = 1;
                wait = 0.001f;
            }

            // The ending screen forces track 1 whatever hp is, and while it shows the hp < 2 and
            // miss rules are skipped.
            if ((hp == 3 && bgm_no != 1) || (ending_screen && bgm_no != 1))
            {
                bgmon = false;
                player.PauseBGM();
                bgm_no = 1;
                wait = 0.001f;
            }

            // Below 2 hp switches to track 3; its bgm_no guard likewise stops repeat firing.
            if (hp < 2 && bgm_no != 3 && !ending_screen)
            {
                bgmon = false;
                player.PauseBGM();
                bgm_no = 3;
                wait = 0.001f;
            }

            // This rule has no bgm_no guard, so while miss is nonzero it fires every call, keeping
            // wait reset and the final block skipped. It runs after the hp rules and overrides
            // them on the same call; once miss returns to 0, bgm_no is 0, so the hp rules pick
            // track 1 or 3 again.
            if (miss != 0 && !ending_screen)
            {
                bgmon = false;
                player.PauseBGM();
                bgm_no = 0;
                wait = 0.001f;
            }

            // wait is compared for exact equality, so music restarts only once wait is exactly 0.
            // With bgm_no 0 neither branch plays anything, yet bgmon is still set true.
            if (!bgmon && wait == 0)
            {
                if (bgm_no == 1)
                {
                    player.PauseBGM();
                    player.PlayBGM("bgm_main");
                }
                if (bgm_no == 3)
                {
                    player.PauseBGM();
                    player.PlayBGM("bgm_pinch");
                }
                bgmon = true;
            }
        }

    }
}
