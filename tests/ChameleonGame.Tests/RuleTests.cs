/*
 * Checks the rules behind those jobs on small levels written by TestGame.Level, each of which has
 * a floor at y 600, so one element can be tested alone. Caught places the chameleon, plays for up
 * to 120 frames and reports whether the game ended in Lose. The guard and camera tests read each
 * sight rule from which placements come back true. The level-file, geometry, timing, exit and
 * wallpaper tests assert loaded fields, collision numbers and frame counts directly.
 */
using Chameleon.Physics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static Chameleon.ChameleonGame;
using static Chameleon.GameTests.JobTests;

namespace Chameleon.GameTests
{
    // The rules the jobs rest on, each on a small level of its own.
    public class RuleTests
    {
        // Plays a level with the chameleon put at (x, y) for up to 2 s and tells whether it was caught.
        static bool Caught(TestGame g, string level, float x, float y = Floor, params Keys[] keys)
        {
            g.Play(level);
            g.Put(x, y);
            // The loop stops as soon as the state leaves Playing, so a Win counts as not caught.
            // Only Lose returns true.
            for (int i = 0; i < 120 && g.State == GameState.Playing; i++) g.Step(1, keys);
            return g.State == GameState.Lose;
        }

        [Fact]
        public void LevelFile_ReadsEveryElement_WithItsDefaults() => Host.Run(g =>
        {
            g.Load(TestGame.Level("next", "<nextLevel name=\"after\"/>"));
            var at = g.player.Position;
            // A file with no player, tutorial or nextLevel keeps the position and next level of
            // the file loaded before it, and an unknown element is skipped.
            g.Load(TestGame.Level("empty", "<unknown/>"));
            Assert.Equal((at, "after", GameState.Playing), (g.player.Position, g.Next, g.State));

            string level = TestGame.Level("all", @"<player x=""100.5"" y=""200""/><guard x=""300"" y=""544""/>
                <flashguard x=""400"" y=""522"" radius=""50""/><camera x=""500"" y=""100"" name=""c""/>
                <camera x=""600"" y=""100"" name=""d"" startPos=""2"" rate=""0.25"" on=""false""/>
                <elevator x=""0"" y=""0"" name=""a"" target=""b""/><elevator x=""0"" y=""0"" name=""b"" target=""nowhere""/>
                <elevator x=""0"" y=""0"" name=""c""/><switch x=""10"" y=""10"" cameras=""c"" cameras2=""d""/>
                <exit x=""700"" y=""480"" tex=""exit-door""/><painting x=""200"" y=""200"" tex=""portrait""/>
                <background x=""1"" y=""2"" width=""3"" height=""4"" tex=""wallpaper-red""/><tutorial name=""level1""/><nextLevel name=""""/>");
            g.Load(level);
            // An empty nextLevel name gives a null Next, and a tutorial element makes the load
            // stop on ShowingTutorialCard.
            Assert.Equal((level, null, GameState.ShowingTutorialCard), (g.Current, g.Next, g.State));
            Assert.Equal(new Vector2(100.5f, 200), g.player.Position);
            Assert.Null(g.player.currentPattern);
            // A guard with no radius patrols 100. Flashguard yields a FlashlightGuard with its own
            // radius of 50.
            Assert.Equal((100f, "Guard", 50f, "FlashlightGuard"), (g.Guards[0].patrolRadius, g.Guards[0].GetType().Name, g.Guards[1].patrolRadius, g.Guards[1].GetType().Name));
            // A camera without startPos, rate or on loads with frame 0, rate 0 and on.
            Assert.Equal(("c", 0, 0f, true), (g.Cameras[0].name, g.Cameras[0].startFrame, g.Cameras[0].changeRate, g.Cameras[0].on));
            Assert.Equal(("d", 2, 0.25f, false), (g.Cameras[1].name, g.Cameras[1].startFrame, g.Cameras[1].changeRate, g.Cameras[1].on));
            Assert.Same(g.Elevators[1], g.Elevators[0].findTarget());
            // An elevator whose target names no elevator, or that has no target at all, returns
            // itself from findTarget.
            Assert.Same(g.Elevators[1], g.Elevators[1].findTarget());
            Assert.Same(g.Elevators[2], g.Elevators[2].findTarget());
            Assert.Equal(("c", "d"), (g.CamSwitches[0].cameras, g.CamSwitches[0].cameras2));
            // WorldGeometry[1] is the exit, because [0] is the floor Level writes. The exit at
            // (700, 480) becomes a 20 by 200 block from (690, 400), that is x - 10 and y - 80.
            Assert.Equal(new Rectangle(690, 400, 20, 200), ((GeomRect)g.WorldGeometry[1]).rect);
            // A painting is a 120 px square centred on its point: (200, 200) gives (140, 140, 120,
            // 120).
            Assert.Equal(new Rectangle(140, 140, 120, 120), g.Paintings[0].Rect);
            Assert.Equal(new Rectangle(1, 2, 3, 4), g.Backgrounds[0].Bounds);
            Assert.Same(g.TextureManager.Get("wallpaper-red"), g.Backgrounds[0].Texture);
            Assert.Same(g.TextureManager.Get("Tutorials/level1"), g.TutorialCard);
        });

        [Fact]
        public void Geometry_PushesPeopleOutBySide_BouncesThemOffWalls_AndLandsThemOnTop() => Host.Run(g =>
        {
            var block = new GeomRect(g, new Rectangle(0, 0, 100, 100));
            var guard = new Guard("popo", g, new Vector2(-25, 40));
            // The guard overlaps the block's left edge while moving right. It is pushed out to x
            // -31 and left with x velocity -2.5, pointing away from the wall.
            guard.moveRight();
            Assert.True(block.testCollision(guard));
            Assert.Equal((-31f, -2.5f), (guard.pos.X, guard.Velocity.X));
            guard.pos = new Vector2(125, 40);
            guard.moveLeft();
            block.testCollision(guard);
            // From the right side, moving left, it is pushed out to x 131 with x velocity 3.75.
            Assert.Equal((131f, 3.75f), (guard.pos.X, guard.Velocity.X));
            guard.pos = new Vector2(40, -50);
            block.testCollision(guard);
            // Above the block, the guard lands: it stands on the ground at y -50 with no vertical
            // speed.
            Assert.Equal((Person.PSTATE.ground, 0f, -50f), (guard.State, guard.Velocity.Y, guard.pos.Y));
            guard.jump();
            guard.pos = new Vector2(40, 150);
            block.testCollision(guard);
            // After a jump, a hit from below cancels the vertical speed.
            Assert.Equal(0f, guard.Velocity.Y);
            guard.pos = new Vector2(300, 300);
            Assert.False(block.testCollision(guard));

            g.Play("level1");
            g.Put(60, Floor);
            g.Step(60, Keys.A);
            // The level 1 floor starts at x -40. Walking left for a second stops the player
            // between x 27 and 60 rather than letting it walk off.
            Assert.InRange(g.player.Position.X, 27, 60);
        });

        [Fact]
        public void LoseReloadsAfter0_9s_WinMovesOnAfter0_6s_SpaceSkipsEither_EvenOnTheLastLevel() => Host.Run(g =>
        {
            g.Play("level2");
            g.Put(150, Floor);
            g.lose();
            // After lose(), the game is still in Lose 56 frames later. The 57th frame reloads
            // level 2 at x 100.
            g.Step(56);
            Assert.Equal(GameState.Lose, g.State);
            g.Step(1);
            Assert.Equal((GameState.Playing, 100f), (g.State, g.player.Position.X));
            g.Put(150, Floor);
            g.lose();
            // Space right after lose() reloads at once.
            g.Press(Keys.Space);
            Assert.Equal((GameState.Playing, 100f), (g.State, g.player.Position.X));

            g.Play("level1");
            g.win();
            // After win(), the game is still in Win 37 frames later. The 38th frame loads level 2.
            g.Step(37);
            Assert.Equal(GameState.Win, g.State);
            g.Step(1);
            Assert.Equal(("level2", GameState.Playing), (g.Current, g.State));
            g.win();
            // On the last level, Space during Win goes straight to TheEnd.
            g.Press(Keys.Space);
            Assert.Equal(GameState.TheEnd, g.State);
        });

        [Fact]
        public void Exit_BlocksUntilEveryPaintingIsTaken_TouchingTakesOverlappingOnesTogether() => Host.Run(g =>
        {
            const string exit = "<exit x=\"600\" y=\"480\" tex=\"exit-door\"/>";
            g.Play(TestGame.Level("bare", exit));
            // With no paintings in the level, touching the exit wins at once.
            g.Put(575, Floor);
            Assert.Equal(GameState.Win, g.State);

            g.Play(TestGame.Level("paintings", exit + "<painting x=\"300\" y=\"480\" tex=\"portrait\"/>"
                + "<painting x=\"350\" y=\"480\" tex=\"landscape\"/><painting x=\"800\" y=\"480\" tex=\"portrait\"/>"));
            // At x 325 the player overlaps the paintings at 300 and 350 together, and both are
            // taken. The one at 800 is not.
            g.Put(325, Floor);
            Assert.Equal((true, true, false), (g.Paintings[0].Taken, g.Paintings[1].Taken, g.Paintings[2].Taken));
            g.Put(575, Floor);
            Assert.Equal(GameState.Playing, g.State);
            // While a painting remains, the closed exit at 600 holds the player at 562 or less,
            // and play goes on.
            Assert.True(g.player.Position.X <= 562);
            g.Put(800, Floor);
            g.Put(625, Floor);
            Assert.Equal(GameState.Win, g.State);
        });

        [Fact]
        public void Cameras_SeeAVisibleOrMovingChameleonInTheirSweep_WhileOn() => Host.Run(g =>
        {
            string Cam(string name, string attributes) => TestGame.Level(name, "<player x=\"100\" y=\"526.5\" tex=\"wallpaper-red\"/>"
                + "<background x=\"750\" y=\"400\" width=\"400\" height=\"200\" tex=\"wallpaper-red\"/><camera x=\"800\" y=\"300\" rate=\"100\" " + attributes + "/>");
            string centre = Cam("cam1", "startPos=\"1\""), right = Cam("cam2", "startPos=\"2\""), back = Cam("cam3", "startPos=\"3\""), off = Cam("cam4", "startPos=\"1\" on=\"false\"");
            // With startPos 1 the camera catches the player at 740, off the wallpaper, but not at
            // 1200.
            Assert.True(Caught(g, centre, 740));
            Assert.False(Caught(g, centre, 1200));
            // With startPos 2 the sweep misses 740 but catches 1140, where the body sticks out of
            // the wallpaper's right edge at 1150.
            Assert.False(Caught(g, right, 740));
            Assert.True(Caught(g, right, 1140));
            Assert.True(Caught(g, back, 740));
            // At x 800 the player wears the red it stands on. Standing still it is not seen, but
            // walking with A held it is.
            Assert.False(Caught(g, centre, 800));
            Assert.True(Caught(g, centre, 800, Floor, Keys.A));
            Assert.False(Caught(g, off, 740));
        });

        [Fact]
        public void Guards_SeeAVisibleChameleonAheadOnTheirFloorWithin500_FlashlightsAlsoAMovingHiddenOne() => Host.Run(g =>
        {
            const string floors = "<wall x=\"600\" y=\"300\" width=\"300\" height=\"20\" tex=\"floor\"/><player x=\"100\" y=\"526.5\" tex=\"wallpaper-red\"/>";
            string guard = TestGame.Level("guard", floors + "<guard x=\"1000\" y=\"544\" radius=\"1000\"/>");
            // A guard at x 1000 sees a visible player at 700, in front of it and within 500. It
            // misses one at 1300 (behind it), at 100 (900 away) and at 700 on the upper platform.
            Assert.True(Caught(g, guard, 700));
            Assert.False(Caught(g, guard, 1300));
            Assert.False(Caught(g, guard, 100));
            Assert.False(Caught(g, guard, 700, Upper));

            const string wallpaper = "<background x=\"200\" y=\"400\" width=\"1400\" height=\"200\" tex=\"wallpaper-red\"/>";
            string hidden = TestGame.Level("hidden", floors + wallpaper + "<guard x=\"1000\" y=\"544\" radius=\"1000\"/>");
            // On matching wallpaper, a plain guard misses even a player walking toward it. A
            // flashlight guard misses one standing still but catches one that moves.
            Assert.False(Caught(g, hidden, 600, Floor, Keys.D));
            string flashlight = TestGame.Level("flashlight", floors + wallpaper + "<flashguard x=\"1000\" y=\"522\" radius=\"1000\"/>");
            Assert.False(Caught(g, flashlight, 600));
            Assert.True(Caught(g, flashlight, 600, Floor, Keys.D));

            // Seen and chased, the chameleon hides in front of the guard, who gives up the chase.
            g.Play(TestGame.Level("chased", floors + "<background x=\"200\" y=\"400\" width=\"500\" height=\"200\" tex=\"wallpaper-red\"/><guard x=\"1000\" y=\"544\" radius=\"1000\"/>"));
            // At x 750 the player is past the wallpaper's end at 700, so the guard sees it and
            // chases.
            g.Put(750, Floor);
            Assert.Equal(Guard.ROUTINE.chase, g.Guards[0].AI);
            g.Put(500, Floor);
            // Hidden at x 500, the player lasts the whole 300 frames of While, and the guard goes
            // back to patrolling.
            g.While(GameState.Playing);
            Assert.Equal((GameState.Playing, Guard.ROUTINE.patrol), (g.State, g.Guards[0].AI));
        });

        [Fact]
        public void Space_StealsOnlyTheFirstAreaTouched_NeverAPlainOneOrThePatternWorn_AndHidingNeedsTheWholeBody() => Host.Run(g =>
        {
            g.Play(TestGame.Level("wallpaper", "<player x=\"100\" y=\"526.5\"/><background x=\"200\" y=\"400\" width=\"200\" height=\"200\" tex=\"wallpaper-red\"/>"
                + "<background x=\"350\" y=\"400\" width=\"250\" height=\"200\" tex=\"wallpaper-red\"/>"));
            var red = g.Backgrounds[1].Texture;
            g.Put(390, Floor);
            // At x 390 the player touches both areas. Space steals only Backgrounds[0], which
            // becomes plain, and the player wears its red.
            g.Press(Keys.Space);
            Assert.Equal((red, true, false), (g.player.currentPattern, g.Backgrounds[0].IsPlain, g.Backgrounds[1].IsPlain));
            g.Put(250, Floor);
            // At x 250 the only area touched is plain, so Space keeps the pattern worn.
            g.Press(Keys.Space);
            Assert.Same(red, g.player.currentPattern);
            g.Put(500, Floor);
            // At x 500 the area's pattern is the one already worn, so it is not taken and the
            // player hides in it.
            g.Press(Keys.Space);
            Assert.False(g.Backgrounds[1].IsPlain);
            Assert.False(g.player.Visible);
            // At x 580 part of the body passes the area's right edge at 600, and the player is
            // visible again.
            g.Put(580, Floor);
            Assert.True(g.player.Visible);
        });
    }
}
