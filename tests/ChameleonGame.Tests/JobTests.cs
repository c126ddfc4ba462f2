/*
 * Drives the game through its shipped levels the way a player would: walking, stealing and wearing
 * wallpaper, riding elevators, switching cameras off, taking paintings, winning, losing and
 * quitting. Every test goes through Host.Run, so all of them share one game object. Each test
 * therefore first sets a state or calls Play, which resets the game and settles the player on a
 * level. Put moves the player and plays five frames. Press holds a key for one frame and releases
 * it on the next. While keeps playing, for up to 300 frames, as long as a state lasts.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static Chameleon.ChameleonGame;

namespace Chameleon.GameTests
{
    // Each job of the game played on the shipped levels, with the keys a player would press.
    public class JobTests
    {
        // Where a player stands on the floor (y 600) and on level 1's upper floor (y 300) once settled.
        public const float Floor = 526.5f, Upper = 226.5f;

        [Fact]
        public void Title_Space_LoadsLevel1_AndShowsItsTutorialCard_ThenSpacePlays() => Host.Run(g =>
        {
            g.State = GameState.Title;
            g.Current = "level1";
            // Two idle frames on the title first, so the Space press that follows is the one that
            // starts the game.
            g.Step(2);
            g.Press(Keys.Space);
            Assert.Equal(GameState.ShowingTutorialCard, g.State);
            Assert.Same(g.TextureManager.Get("Tutorials/level1"), g.TutorialCard);
            // Level 1 has a tutorial card, so Space stops on the card with the player already
            // placed at its start of (100, 525), not in play.
            Assert.Equal(new Vector2(100, 525), g.player.Position);
            g.Press(Keys.Space);
            Assert.Equal(GameState.Playing, g.State);
        });

        [Fact]
        public void WalksRightWithD_AndLeftWithA() => Host.Run(g =>
        {
            g.Play("level1");
            float start = g.player.Position.X;
            // Forty frames with D held must carry the player more than 50 px. The following 100
            // frames with A must bring it back more than 50 px past where it turned.
            g.Step(40, Keys.D);
            Assert.True(g.player.Position.X > start + 50);
            Assert.Equal(Person.Direction.right, g.player.FacingDirection);
            float right = g.player.Position.X;
            g.Step(100, Keys.A);
            Assert.True(g.player.Position.X < right - 50);
            Assert.Equal(Person.Direction.left, g.player.FacingDirection);
        });

        [Fact]
        public void Space_StealsTheWallpaper_AndTheChameleonBlendsIntoTheSameWallpaper() => Host.Run(g =>
        {
            g.Play("level1");
            var green = g.Backgrounds[0].Texture;
            // At x 300 the player overlaps Backgrounds[0], so Space takes its green texture and
            // leaves that area plain. Standing on the now plain area, the player stays visible.
            g.Put(300, Floor);
            g.Press(Keys.Space);
            Assert.Same(green, g.player.currentPattern);
            Assert.True(g.Backgrounds[0].IsPlain);
            Assert.True(g.player.Visible);
            g.Put(700, Floor);
            Assert.False(g.player.Visible);
            // Drawn at half alpha, wearing the green it stands on: the wall shows through unchanged.
            var pixel = g.PixelAtPlayer();
            // A green wall drawn under a half-alpha green chameleon gives the same pixel, so green
            // exceeds red by about 60.
            Assert.InRange(pixel.G - pixel.R, 55, 65);
        });

        [Fact]
        public void Space_AtAnElevatorDoor_RidesToItsTarget_AndBack() => Host.Run(g =>
        {
            g.Play("level1");
            // Space at x 2100 starts the ride. Thirty frames later the player is on the upper
            // floor (y about 226) at the same x. Space and 30 more frames bring it back to about
            // 526.
            g.Put(2100, Floor);
            g.Press(Keys.Space);
            g.Step(30);
            Assert.InRange(g.player.Position.X, 2099, 2101);
            Assert.InRange(g.player.Position.Y, 225, 227);
            g.Press(Keys.Space);
            g.Step(30);
            Assert.InRange(g.player.Position.Y, 525, 527);
        });

        [Fact]
        public void Space_AtASwitch_TurnsItsCameraOff_SoThePlayerPassesUnseen() => Host.Run(g =>
        {
            g.Play("level2");
            // At x 315 the player touches level 2's first switch. Pressing it turns off both the
            // switch and the camera it names.
            g.Put(315, Floor);
            g.Press(Keys.Space);
            Assert.False(g.CamSwitches[0].on);
            Assert.False(g.Cameras[0].on);
            g.Put(800, Floor);
            // The same spot at x 800 ends in Lose when the camera is on, as the last test shows.
            // Here 90 frames pass and play goes on.
            g.Step(90);
            Assert.Equal(GameState.Playing, g.State);
        });

        [Fact]
        public void TakesThePainting_ThenTheExitOpens_AndTouchingItWins() => Host.Run(g =>
        {
            g.Play("level1");
            g.Put(1345, Upper);
            // Before the painting is taken, 30 frames of walking left from 1345 leave the player
            // no further left than 1330, so the exit blocks it and is not touched.
            g.Step(30, Keys.A);
            Assert.Equal(GameState.Playing, g.State);
            Assert.True(g.player.Position.X >= 1330);
            g.Put(1600, Upper);
            Assert.True(g.Paintings[0].Taken);
            g.Put(1345, Upper);
            // With the painting taken, the same walk left reaches the exit and turns Playing into
            // Win.
            g.While(GameState.Playing, Keys.A);
            Assert.Equal(GameState.Win, g.State);
        });

        [Fact]
        public void WonLevel_FadesToWhite_LoadsNextLevel_AndTheLastShowsTheEndCardWithTheSegway() => Host.Run(g =>
        {
            g.Play("level1");
            g.win();
            // Twenty-six frames after win() the screen under the player is pure white. Fifteen
            // more, 41 in all, and level 2 is loaded and playing.
            g.Step(26);
            Assert.Equal(Color.White, g.PixelAtPlayer());
            g.Step(15);
            Assert.Equal(("level2", GameState.Playing), (g.Current, g.State));
            g.Put(2700, Floor);
            g.Put(2860, Floor);
            g.While(GameState.Playing, Keys.D);
            // Level 2 is the last level, so its Win ends in TheEnd. There the player is drawn with
            // the segway texture at y 688 to 689.
            g.While(GameState.Win);
            Assert.Equal(GameState.TheEnd, g.State);
            Assert.Same(g.TextureManager.Get("cham_segway"), g.player.tex);
            Assert.InRange(g.player.Position.Y, 688, 689);
            // On the end card, Space goes back to the title and points the game at level 1 again.
            g.Press(Keys.Space);
            Assert.Equal((GameState.Title, "level1"), (g.State, g.Current));
        });

        [Fact]
        public void GuardsAndCamerasThatSeeThePlayer_Lose_AndTheLevelReloads() => Host.Run(g =>
        {
            g.Play("level1");
            g.Put(900, Floor);
            // At x 900 on level 1 the player is caught without pressing anything. When Lose runs
            // out, level 1 reloads onto its tutorial card with the player back at x 100.
            g.While(GameState.Playing);
            Assert.Equal(GameState.Lose, g.State);
            g.While(GameState.Lose);
            Assert.Equal((GameState.ShowingTutorialCard, "level1", 100f), (g.State, g.Current, g.player.Position.X));

            g.Play("level2");
            g.Put(1400, Floor);
            g.Step(60);
            // Sixty frames after the player is put at x 1400, the first guard of level 2 is
            // patrolling. Walking right from there ends in Lose.
            Assert.Equal(Guard.ROUTINE.patrol, g.Guards[0].AI);
            g.While(GameState.Playing, Keys.D);
            Assert.Equal(GameState.Lose, g.State);

            g.Play("level2");
            g.Put(800, Floor);
            g.While(GameState.Playing);
            Assert.Equal(GameState.Lose, g.State);
            g.While(GameState.Lose);
            // Level 2 has no tutorial card, so after a Lose it reloads straight into Playing at x
            // 100.
            Assert.Equal((GameState.Playing, "level2", 100f), (g.State, g.Current, g.player.Position.X));
        });

        [Fact]
        public void Escape_Quits() => Host.Run(g =>
        {
            bool quit = false;
            g.Exiting += (s, e) => quit = true;
            // Escape is held for a single frame, which raises Exiting. Hold() then releases every
            // key so later tests start with none held.
            g.Hold(Keys.Escape);
            g.RunOneFrame();
            g.Hold();
            Assert.True(quit);
        });
    }
}
