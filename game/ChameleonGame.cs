/*
 * Runs the whole game: a state machine that moves from the title card through each level's
 * tutorial card and play, then to win or lose fades and finally the end card before returning to
 * the title. Update reads the keyboard, lets the current state's control and update methods change
 * state, then eases the camera toward the player. Draw picks a renderer for the same state.
 * LoadLevel fills the shared world collections from an XML file and picks the next state.
 * resetGame uses the state it finds to decide whether to load the next level, reload the current
 * one, show the end card or go back to the title.
 */
using System;
using System.IO;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Media;
using System.Collections.ObjectModel;
using Chameleon.Physics;

namespace Chameleon
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class ChameleonGame : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Normal flow is Title, then ShowingTutorialCard, Playing, then Win or Lose; Win after the
        /// last level leads to TheEnd, and Space on TheEnd returns to Title.
        /// </summary>
        public enum GameState { Title, ShowingTutorialCard, Playing, Lose, Win, TheEnd };
        protected GameState state = GameState.Title;
        /// <summary>
        /// Level names are XML file names without the extension; LoadLevel appends ".xml".
        /// </summary>
        protected String currentLevel;
        /// <summary>
        /// Null means the current level is the last one, so a win leads to the end card instead of
        /// another level.
        /// </summary>
        protected String nextLevel;

        /// <summary>
        /// Milliseconds since a win or lose began; it drives screenFade and is zeroed in resetGame.
        /// </summary>
        float transitionTimer = 0f;

        GraphicsDeviceManager graphics;
        protected SpriteBatch spriteBatch;
        ContentManager content;

        public Player player;

        /// <summary>
        /// Screen-space offset subtracted from world positions when drawing; 1024/2 and 768/2 in
        /// Update keep the target point centred on the 1024x768 back buffer.
        /// </summary>
        protected Vector2 cameraOffset;

        /// <summary>
        /// Kept from consecutive frames so keyPressed can detect the frame on which a key goes
        /// down.
        /// </summary>
        public KeyboardState newKeyState, oldKeyState;

        protected Collection<Geometry> worldGeometry;
        protected Collection<BackgroundArea> backgrounds;
        protected Collection<Guard> guards;
        protected Collection<Painting> paintings;
        public Collection<Elevator> elevators;
        protected Collection<Camera> cameras;
        protected Collection<CamSwitch> camSwitches;

        protected TextureManager textureManager;

        public SpriteBatch SpriteBatch { get { return spriteBatch; } }
        public Vector2 CameraOffset { get { return cameraOffset; } }
        public Collection<Geometry> WorldGeometry { get { return worldGeometry; } }
        public TextureManager TextureManager { get { return textureManager; } }
        public ContentManager ContentManager { get { return content; } }
        public Collection<BackgroundArea> Backgrounds { get { return backgrounds; } }
        public Collection<Painting> Paintings { get { return paintings; } }
        public Collection<Elevator> Elevators { get { return elevators; } }
        public GameState State { get { return state; } set { state = value; } }
        public Collection<Camera> Cameras { get { return cameras; } }
        public Collection<CamSwitch> CamSwitches { get { return camSwitches; } }

        protected Texture2D whiteTex;
        public Texture2D WhiteTex { get { return whiteTex; } }

        /// <summary>
        /// Fade amount for the win and lose overlays, computed as transitionTimer divided by the
        /// transition time in milliseconds.
        /// </summary>
        protected float screenFade;
        private float winTransitionTime = 0.4f;
        private float loseTransitionTime = 0.6f;

        /// <summary>
        /// When true, elevator doors and frames are drawn after the player, so the player appears
        /// inside the elevator they just came out of.
        /// </summary>
        protected bool ElevatorsAreFront = false;

        //music
        protected Song music;

        protected Texture2D titleTex;
        protected Texture2D tutorialCardTex;
        protected Texture2D endTex;
        protected Texture2D creditsTex;
        /// <summary>
        /// Contructor
        /// </summary>
        public ChameleonGame()
        {
            // The 1024x768 size set here matches the fixed rectangles used for screen cards, fades
            // and camera centring.
            graphics = new GraphicsDeviceManager(this);
            content = new ContentManager(Services);
            content.RootDirectory = "Content";

            //set the window size
            graphics.PreferredBackBufferWidth = 1024;
            graphics.PreferredBackBufferHeight = 768;
            graphics.ApplyChanges();

            // worldGeometry and backgrounds exist from construction, but the other level
            // collections are created only in Initialize, so LoadLevel must not run before
            // Initialize.
            textureManager = new TextureManager(content);
            worldGeometry = new Collection<Geometry>();
            backgrounds = new Collection<BackgroundArea>();

            state = GameState.Title;
            currentLevel = "level1";
            nextLevel = null;
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // The SpriteBatch must exist before the Player is built, because Person's constructor
            // copies it from the game.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            player = new Player("cham", this, new Vector2(80, 80));

            guards = new Collection<Guard>();
            elevators = new Collection<Elevator>();
            paintings = new Collection<Painting>();
            cameras = new Collection<Camera>();
            camSwitches = new Collection<CamSwitch>();

            // The player is not added to Components, so it is initialized, updated and drawn by
            // hand here instead of by the framework.
            player.Initialize();

            base.Initialize();
        }


        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            whiteTex = content.Load<Texture2D>("white");
            
            //player images
            player.loadAnimations();

            music = content.Load<Song>("YvalainReconciliation");
            MediaPlayer.Volume = 0.4f;
            // The song loops for the whole session; no state change stops it.
            MediaPlayer.IsRepeating = true;
            MediaPlayer.Play(music);

            titleTex = content.Load<Texture2D>("title-card");
            endTex = content.Load<Texture2D>("end-card");
            creditsTex = content.Load<Texture2D>("credits-card");
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // The previous frame's state must be saved before the new read, or keyPressed would
            // compare a state with itself and never report a press.
            oldKeyState = newKeyState;
            newKeyState = Keyboard.GetState();
            

            //exit button handling
            if (Keyboard.GetState().IsKeyDown(Keys.Escape)) this.Exit();

            //state-specific controls
            switch (state)
            {
                // Title and the tutorial card share screenCardControls, which branches on the
                // state again.
                case GameState.Title:
                    screenCardControls();
                    break;
                case GameState.ShowingTutorialCard:
                    screenCardControls();
                    break;
                // Input is applied before the update, so movement requested this frame is
                // integrated in the same frame.
                case GameState.Playing:
                    playingControls();
                    updatePlaying(gameTime);
                    break;
                case GameState.Lose:
                    endGameControls();
                    updateLose(gameTime);
                    break;
                case GameState.Win:
                    endGameControls();
                    updateWin(gameTime);
                    break;
                // TheEnd has no update step; the segway animation is advanced from Draw by
                // drawSegway.
                case GameState.TheEnd:
                    endGameControls();
                    break;
            }

            //camera
            Vector2 dir = new Vector2(
                ((player.FacingDirection == Person.Direction.left) ? -180 : 180), 0
            );
            // The target sits 180 pixels ahead of the player in the facing direction, plus a fifth
            // of the velocity, so the view leads the movement.
            dir += player.Velocity * 0.2f;

            // Skipped on TheEnd so the zero offset set by drawSegway stays in place and the end
            // card stays in screen coordinates.
            if (state != GameState.TheEnd)
            {
                //direction-specific offset
                cameraOffset = (player.Position + dir - new Vector2(1024 / 2, 768 / 2)) * 0.05f + cameraOffset * 0.95f;
            }
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // Screen cards with a null texture draw nothing, leaving this black clear visible.
            GraphicsDevice.Clear(Color.Black);

            //draw objects here
            switch (state)
            {
                case GameState.Title:
                    drawScreenCard(titleTex, gameTime);
                    break;
                case GameState.ShowingTutorialCard:
                    drawScreenCard(tutorialCardTex, gameTime);
                    break;
                case GameState.Playing:
                    drawGame(gameTime);
                    break;
                case GameState.Lose:
                    drawLose(gameTime);
                    break;
                case GameState.Win:
                    drawWin(gameTime);
                    break;
                case GameState.TheEnd:
                    drawScreenCard(endTex, gameTime);
                    // The segway sprite is drawn after, and so on top of, the end card.
                    drawSegway(gameTime);
                    break;
            }
        }

        protected void LoadLevel(string levelName)
        {
            // The file is looked up next to the game's executable, at levelName plus ".xml".
            string filePath = Path.Combine(StorageContainer.TitleLocation, levelName+".xml");

            XmlTextReader reader = new XmlTextReader(filePath);
            // With no resolver set, the reader will not load external DTDs or entities named in
            // the level file.
            reader.XmlResolver = null;

            // Removes the previous level's guards, cameras and switches, the only objects this
            // method registers as components, so base.Update and base.Draw drive only the new
            // level's ones.
            Components.Clear();

            worldGeometry.Clear();
            backgrounds.Clear();
            guards.Clear();
            elevators.Clear();
            paintings.Clear();
            cameras.Clear();
            camSwitches.Clear();

            // Cleared so that only a tutorial element in this file can set a card; the null check
            // after parsing depends on it.
            tutorialCardTex = null;

            Texture2D plainTex = textureManager.Get("background-plain");
            Texture2D paintingShadowTex = textureManager.Get("missingpainting-shadow");
            currentLevel = levelName;

            // Each element is handled as soon as it is read, so later elements of the same kind
            // add to the collections and a later player or tutorial element replaces an earlier
            // one.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        case "wall":
                            GeomRect geometry = new GeomRect(this, getAttributeRect(reader));
                            worldGeometry.Add(geometry);
                            // Walls and exits are both geometry, so they take part in collision
                            // tests and are drawn in the geometry layer.
                            geometry.tex = textureManager.Get(reader.GetAttribute("tex"));
                            break;
                        case "exit":
                            ExitDoor exit = new ExitDoor(this, getAttributePosition(reader), textureManager.Get("exit-doorway"));
                            worldGeometry.Add(exit);
                            exit.tex = textureManager.Get(reader.GetAttribute("tex"));
                            break;
                        case "background":
                            BackgroundArea bgA = new BackgroundArea(this,
                                textureManager.Get(reader.GetAttribute("tex")),
                                getAttributeRect(reader),
                                plainTex);
                            backgrounds.Add(bgA);
                            break;
                        case "player":
                            // Without a tex attribute the player's pattern is set to null, so a
                            // pattern from the previous level does not carry over.
                            player.Position = getAttributePosition(reader);
                            string backgroundTex = reader.GetAttribute("tex");
                            if (backgroundTex != null)
                            {
                                player.currentPattern = textureManager.Get(backgroundTex);
                            }
                            else
                            {
                                player.currentPattern = null;
                            }
                            break;
                        case "guard":
                            Guard guard = new Guard("popo", this, getAttributePosition(reader));
                            // radius is optional; without it the guard keeps Person's default
                            // patrol radius of 100.
                            string guardRadius = reader.GetAttribute("radius");
                            if (guardRadius != null)
                            {
                                // Convert.ToInt32 throws a FormatException if the attribute is not
                                // an integer.
                                guard.patrolRadius = Convert.ToInt32(guardRadius);
                            }
                            guard.loadAnimations();
                            guards.Add(guard);
                            Components.Add(guard);
                            break;
                        case "flashguard":
                            FlashlightGuard fguard = new FlashlightGuard("copper", this, getAttributePosition(reader));
                            string fguardRadius = reader.GetAttribute("radius");
                            if (fguardRadius != null)
                            {
                                fguard.patrolRadius = Convert.ToInt32(fguardRadius);
                            }
                            fguard.loadAnimations();
                            guards.Add(fguard);
                            Components.Add(fguard);
                            break;
                        case "elevator":
                            // Elevators are not components: updatePlaying updates them and
                            // drawGame draws them in separate layers.
                            Elevator elevator = new Elevator("elevator", this, getAttributePosition(reader));
                            elevator.name = reader.GetAttribute("name");
                            // The target attribute is kept as text and resolved later through
                            // findTarget when the player uses the elevator.
                            elevator.target = reader.GetAttribute("target");
                            elevator.loadAnimations();
                            elevators.Add(elevator);
                            break;
                        case "painting":
                            Painting painting = new Painting(this,
                                textureManager.Get("Paintings/Painting_"+ reader.GetAttribute("tex")),
                            getAttributePosition(reader),
                            paintingShadowTex);
                            paintings.Add(painting);
                            break;
                        case "nextLevel":
                            // nextLevel is not cleared before parsing, so it changes only when the
                            // file has a nextLevel element; an empty name marks the last level.
                            nextLevel = reader.GetAttribute("name");
                            if (nextLevel == "")
                                nextLevel = null;
                            break;
                        case "switch":
                            CamSwitch camSwitch = new CamSwitch(this, getAttributePosition(reader));
                            camSwitch.cameras = reader.GetAttribute("cameras");
                            camSwitch.cameras2 = reader.GetAttribute("cameras2");
                            camSwitch.loadTextures();
                            camSwitches.Add(camSwitch);
                            Components.Add(camSwitch);
                            break;
                        case "camera":
                            Camera cam = new Camera(this, getAttributePosition(reader));
                            cam.name = reader.GetAttribute("name");
                            cam.startFrame = Convert.ToInt32(reader.GetAttribute("startPos"));
                            cam.changeRate = (float)Convert.ToDouble(reader.GetAttribute("rate"));
                            // The on attribute is optional; without it cam.on keeps whatever value
                            // the Camera sets itself.
                            if (reader.GetAttribute("on") != null)
                                cam.on = Convert.ToBoolean(reader.GetAttribute("on"));
                            cam.loadAnimations();
                            cameras.Add(cam);
                            Components.Add(cam);
                            break;
                        case "tutorial":
                            tutorialCardTex = textureManager.Get("Tutorials/"+reader.GetAttribute("name"));
                            break;
                    }
                }
            }
            reader.Close();

            // A level with a tutorial element opens on its card; otherwise play starts at once.
            if (tutorialCardTex == null)
            {
                state = GameState.Playing;
            }
            else
            {
                state = GameState.ShowingTutorialCard;
            }
        }

        /// <summary>
        /// Missing attributes convert to 0, so a rectangle without width or height is empty.
        /// </summary>
        protected Rectangle getAttributeRect(XmlTextReader reader)
        {
            return new Rectangle(
                Convert.ToInt32(reader.GetAttribute("x")),
                Convert.ToInt32(reader.GetAttribute("y")),
                Convert.ToInt32(reader.GetAttribute("width")),
                Convert.ToInt32(reader.GetAttribute("height"))
                );
        }

        protected Vector2 getAttributePosition(XmlTextReader reader)
        {
            return new Vector2(
                (float) Convert.ToDouble(reader.GetAttribute("x")),
                (float) Convert.ToDouble(reader.GetAttribute("y"))
                );
        }

        /// <summary>
        /// True only on the first frame a key is held, so holding Space triggers one action, and
        /// one press cannot also skip the card shown next.
        /// </summary>
        private bool keyPressed(Keys theKey)
        {
            if (newKeyState.IsKeyDown(theKey) && oldKeyState.IsKeyUp(theKey))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// These two only set the state; updateWin and updateLose then run the fade and call
        /// resetGame.
        /// </summary>
        public void win()
        {
            state = GameState.Win;
        }

        public void lose()
        {
            state = GameState.Lose;
        }
        //GAME PLAY

        protected void updatePlaying(GameTime gameTime)
        {
            player.Update(gameTime);
            Rectangle playerRect = player.Rect;
            // Every painting whose rectangle overlaps the player's is taken on the same frame, so
            // several can be taken at once.
            foreach (Painting i in paintings)
            {
                if (playerRect.Intersects(i.Rect))
                {
                    i.Take();
                }
            }
            foreach (Elevator elevator in elevators)
            {
                elevator.Update(gameTime);
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// screenFade reaches 1 after 400 ms, and the switch happens at 1.5, about 600 ms after the
        /// win began.
        /// </summary>
        protected void updateWin(GameTime gameTime)
        {
            transitionTimer += gameTime.ElapsedGameTime.Milliseconds;
            screenFade = transitionTimer / (winTransitionTime * 1000f);
            if (screenFade >= 1.5)
            {
                // With no next level the state becomes TheEnd directly, without resetGame, so the
                // timer and fade are not zeroed on this path.
                if (nextLevel != null)
                {
                    resetGame();
                }
                else
                {
                    state = GameState.TheEnd;
                }
                
            }
        }

        protected void updateLose(GameTime gameTime)
        {
            // The defeat animation plays in place of the player's normal update, so the player
            // does not move during the lose fade.
            player.tex = player.animationManager.play(player.name + "_defeat", gameTime);
            transitionTimer += gameTime.ElapsedGameTime.Milliseconds;
            // With a 0.6 s transition, the fade reaches 1 at 600 ms and the level reloads at 1.5,
            // about 900 ms.
            screenFade = transitionTimer / (loseTransitionTime * 1000f);
            if (screenFade >= 1.5)
            {
                resetGame();
            }
        }

        /// <summary>
        /// Each layer gets its own Begin/End pair so that layers are drawn strictly in order, back
        /// to front: backgrounds, paintings, elevator insides, elevator doors (unless in front),
        /// player, doors in front, components, geometry, camera bodies.
        /// </summary>
        private void drawGame(GameTime gameTime)
        {
            spriteBatch.Begin(
                SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
            foreach (BackgroundArea bg in backgrounds)
            {
                bg.draw(cameraOffset);
            }
            spriteBatch.End();
            spriteBatch.Begin();
            foreach (Painting item in paintings)
            {
                item.Draw();
            }
            spriteBatch.End();

            spriteBatch.Begin();
            foreach (Elevator elev in elevators)
            {
                elev.drawInnards();
            }
            spriteBatch.End();

            // The doors and frames are drawn either here, behind the player, or after the player
            // below; ElevatorsAreFront picks which.
            if (!ElevatorsAreFront)
            {
                spriteBatch.Begin();
                foreach (Elevator elev in elevators)
                {
                    elev.drawDoor(gameTime);
                    elev.drawFrame();
                }
                spriteBatch.End();
            }

            spriteBatch.Begin(
                SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
            player.Draw(gameTime);
            spriteBatch.End();

            if (ElevatorsAreFront)
            {
                spriteBatch.Begin();
                foreach (Elevator elev in elevators)
                {
                    elev.drawDoor(gameTime);
                    elev.drawFrame();
                }
                spriteBatch.End();
            }
            

            //draw 2D objects
            spriteBatch.Begin();
            // Draws registered components such as guards, cameras and switches inside this batch,
            // so their Draw calls can use the shared spriteBatch.
            base.Draw(gameTime);
            spriteBatch.End();            
            spriteBatch.Begin(
                SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

            //RENDER GEOMETRY HERE
            foreach (Geometry tile in worldGeometry)
            {
                tile.draw(cameraOffset);
            }
            spriteBatch.End();
            //draw cameras

            spriteBatch.Begin();
            foreach (Camera cam in cameras)
            {
                cam.drawBody();
            }
            spriteBatch.End();
        }

        private void drawLose(GameTime gameTime)
        {
            // The level stays visible under the overlay, and the overlay's alpha follows
            // screenFade as it grows.
            drawGame(gameTime);
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            //black screen-fade
            spriteBatch.Draw(whiteTex, new Rectangle(0, 0, 1024, 768), new Color(Color.Black, screenFade));
            spriteBatch.End();
        }

        private void drawWin(GameTime gameTime)
        {
            drawGame(gameTime);
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            //white screen-fade
            spriteBatch.Draw(whiteTex, new Rectangle(0, 0, 1024, 768), new Color(Color.White, screenFade));
            spriteBatch.End();
        }

        private void drawScreenCard(Texture2D tex, GameTime gameTime)
        {
            // A level without a tutorial card leaves tex null, and this draws nothing, so the
            // screen stays black.
            if (tex != null)
            {
                spriteBatch.Begin();
                spriteBatch.Draw(tex, new Rectangle(0, 0, 1024, 768), Color.White);
                spriteBatch.End();
            }
        }

        private void screenCardControls()
        {
            if (keyPressed(Keys.Space))
            {
                switch (state)
                {
                    case GameState.Title:
                        // LoadLevel picks Playing or the tutorial card, but the next line always
                        // overrides it, so the tutorial step is always passed through, with
                        // nothing drawn when the level set no card.
                        LoadLevel(currentLevel);
                        state = GameState.ShowingTutorialCard;
                        break;
                    case GameState.ShowingTutorialCard:
                        state = GameState.Playing;
                        break;
                }
            }
        }

        private void playingControls()
        {
            // Pressing both A and D, or neither, counts as no input and the player slows down; S
            // with neither stops the player.
            if (!(newKeyState.IsKeyDown(Keys.D) ^ newKeyState.IsKeyDown(Keys.A)) &&
                !(newKeyState.IsKeyDown(Keys.S) && newKeyState.IsKeyUp(Keys.D)))
            {
                player.decelerate();
            }
            else
            {
                if (newKeyState.IsKeyDown(Keys.D))
                {
                    player.moveRight();
                }
                else if (newKeyState.IsKeyDown(Keys.A))
                {
                    player.moveLeft();
                }
                else if (newKeyState.IsKeyDown(Keys.S))
                {
                    player.stop();
                }
            }
            // Walking or pressing W puts elevator doors back behind the player after an elevator
            // ride had moved them in front.
            if (newKeyState.IsKeyDown(Keys.D) || newKeyState.IsKeyDown(Keys.A) || newKeyState.IsKeyDown(Keys.W))
            {
                ElevatorsAreFront = false;
            }
            // Space does one thing per press, checked in this order: a camera switch the player
            // overlaps, then an elevator door, then a background to take wallpaper from.
            if (keyPressed(Keys.Space))
            {
                foreach (CamSwitch i in camSwitches)
                {
                    Rectangle switchBounds = i.Rect;
                    if (switchBounds.Intersects(player.Rect))
                    {
                        i.flip();
                        i.setCams();
                        // Returns so that flipping a switch does not also ride an elevator or take
                        // wallpaper.
                        return;
                    }
                }
                bool actuallyAnElevator = false;
                foreach (Elevator elev in elevators)
                {
                    if (player.Intersects(elev.DoorRect))
                    {
                        Elevator newElev = elev.findTarget();
                        // pos is the player's centre, so this puts the feet on the target
                        // elevator's bottom edge, centred using the source elevator's width. For a
                        // target at (400,200) with a 100x200 elevator: pos = (450, 200+200-75) =
                        // (450,325).
                        player.pos = new Vector2(newElev.pos.X + elev.Width / 2, newElev.pos.Y + elev.Height - player.Height / 2);
                        actuallyAnElevator = true;
                        ElevatorsAreFront = true;
                        break;
                    }

                }
                if (!actuallyAnElevator)
                {
                    foreach (BackgroundArea i in backgrounds)
                    {
                        Rectangle backgroundBounds = i.Bounds;
                        if (backgroundBounds.Intersects(player.Rect))
                        {
                            player.stealWallpaper(i);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Space skips the remaining fade on Win or Lose, or leaves the end card.
        /// </summary>
        private void endGameControls()
        {
            if (keyPressed(Keys.Space))
            {
                resetGame();
            }
        }

        protected void resetGame()
        {
            screenFade = 0;
            transitionTimer = 0f;
            // The state here picks what to load: Win goes to nextLevel, or to the end after the last
            // level, Lose repeats currentLevel, TheEnd goes back to the title with level1.
            if (state == GameState.Win && nextLevel != null)
            {
                // LoadLevel sets the state to Playing or ShowingTutorialCard itself.
                LoadLevel(nextLevel);
            }
            else if (state == GameState.Win)
            {
                state = GameState.TheEnd;
            }
            else if (state == GameState.Lose)
            {
                LoadLevel(currentLevel);
            }
            else if (state == GameState.TheEnd)
            {
                currentLevel = "level1";
                state = GameState.Title;
            }
            // Runs on every branch, including the return to the title.
            player.reset();
        }

        /// <summary>
        /// Returns true when the level has no paintings.
        /// </summary>
        public bool allPaintingsTaken()
        {
            foreach (Painting i in paintings)
            {
                if (!i.Taken) return false;
            }
            return true;
        }

        /// <summary>
        /// Runs during Draw, so the end-card player moves once per drawn frame. It is pinned to y
        /// 688 and patrols x 512 ± 700, i.e. between -188 and 1212, past both screen edges. A zero
        /// camera offset makes world and screen coordinates the same.
        /// </summary>
        public void drawSegway(GameTime gameTime)
        {
            player.tex = textureManager.Get("cham_segway");
            player.pos.Y = 688;
            player.patrolPoint = new Vector2(512, 768);
            player.patrolRadius = 700;
            cameraOffset = Vector2.Zero;
            // The velocity is scaled down by 40 per drawn frame instead of by elapsed time, so the
            // speed depends on the frame rate.
            player.pos += player.Velocity / 40;
            player.patrolRoutine();
            spriteBatch.Begin(
                SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
            player.Draw(gameTime);
            spriteBatch.End();
        }
    }
}
