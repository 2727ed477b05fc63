using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Quiz.Tests
{
	/// <summary>
	/// Each job played through the host as a player would, in a folder of its own.
	/// </summary>
	public class GameTests : IDisposable
	{
		readonly string dir = Directory.CreateTempSubdirectory().FullName;
		Host host;
		/// <summary>
		/// Last screen returned by the host. Line and Answer read it, so they see only what the
		/// latest command produced.
		/// </summary>
		string screen;

		public GameTests()
		{
			host = new Host(dir);
			screen = host.Do(string.Empty);
		}

		public void Dispose() { Directory.Delete(dir, true); }

		string Do(params string[] commands)
		{
			// Only the last command's screen is kept.
			foreach (string command in commands) screen = host.Do(command);
			return screen;
		}

		/// <summary>
		/// Multiline makes ^ and $ match at each line, so this returns the value after "name: ".
		/// With no such line it returns an empty string, because a failed match has an empty group.
		/// </summary>
		string Line(string name) { return Regex.Match(screen, "^" + name + ": (.*)$", RegexOptions.Multiline).Groups[1].Value; }

		// The answer button that shows the right option of the question on screen, or a wrong one.
		string Answer(bool right)
		{
			// Looks the card up by its statement in whichever database the game has chosen, so it
			// follows the language setting.
			Card card = new DataServiceCard(PlayerPrefs.GetString("Database")).GetCards().First(c => c.enunciado == Line("Question"));
			// correta starts with the right option's letter, and subtracting 'a' turns it into an
			// index: 'c' gives 2.
			string text = card.getEnunciado(card.correta[0] - 'a');
			// Buttons print as "[AnswerN] text #hex", and the trailing " #" keeps one text from
			// matching a longer one. A wrong answer is the first button on screen without the
			// right text, so buttons hidden by a lifeline are passed over.
			return Enumerable.Range(1, 4).Select(i => "Answer" + i).First(b => screen.Contains("[" + b + "] " + text + " #") == right && screen.Contains("[" + b + "]"));
		}

		/// <summary>
		/// Looks only at root objects of the loaded scenes, not their children.
		/// </summary>
		static T InScene<T>() where T : Component { return SceneManager.roots.Select(g => g.GetComponent<T>()).First(c => c != null); }

		// Marks every other card as used, so that the command brings up card id; gives back the
		// scale of its picture.
		Vector3 Show(List<int> order, int id, string command, Image picture)
		{
			order.Clear();
			// Every id except the target goes into the used list, so the next draw can only be the
			// target.
			order.AddRange(new DataServiceCard(PlayerPrefs.GetString("Database")).GetCards().Select(c => c.id).Where(c => c != id));
			Do(command);
			return picture.transform.localScale;
		}

		/// <summary>
		/// Ends on the mode screen with one group chosen and Facil selected by default.
		/// </summary>
		void ToModes() { Do("click en", "click Play", "toggle Substitution", "click Next"); }

		// Fifteen right answers, checking the level of each question by progress; again, the
		// language and group are still chosen.
		void PlayQuiz(bool again = false)
		{
			// On a replay the language and group are already saved, so Play and Next lead straight
			// to the modes.
			if (again) Do("click Play", "click Next");
			else ToModes();
			Do("click Begin");
			for (int i = 1; i <= 15; i++) {
				Assert.Contains("Progress: " + i + "/15", screen);
				// Questions 1 to 6 are level 1, 7 to 11 level 2 and 12 to 15 level 3. For example,
				// question 11 shows "2 nivel".
				Assert.Contains("\n" + (i <= 6 ? 1 : i <= 11 ? 2 : 3) + " nivel", screen);
				Do("click " + Answer(true));
				// The fifteenth answer shows no Continue button.
				if (i < 15) Assert.Contains("[Continue]", screen);
				if (i < 15) Do("click Continue");
			}
		}

		[Fact]
		public void StartUpWaitsForALanguageThenRemembersIt()
		{
			Assert.Contains("== PreLoad", screen);
			Assert.Equal(3, PlayerPrefs.GetInt("Chances"));
			Assert.Contains("Title: Organic Reactions", Do("click en"));
			Assert.Contains("== Start", screen);
			// A second host over the same folder skips the language screen, so the choice was
			// saved there.
			Assert.Contains("Title: Organic Reactions", new Host(dir).Do(string.Empty));
		}

		[Fact]
		public void ChangeLanguageSwitchesTextsAndQuestions()
		{
			Do("click en", "click pt");
			Assert.Contains("== Start", screen);
			Assert.Contains("Title: Reações Orgânicas", screen);
			// Choosing pt also switches the card database named in the Database preference.
			Assert.Equal("DataBase-Organic_Reactions_pt.db", PlayerPrefs.GetString("Database"));
			Assert.Contains("( ) Substituição", Do("click Play"));
		}

		[Fact]
		public void GroupsAreChosenAndCounted()
		{
			Do("click en", "click Play");
			Assert.Contains("( ) Addition", screen);
			Assert.Contains("Count: 0 questions", screen);
			Assert.Contains("== Grupos", Do("click Next"));
			Do("toggle Addition");
			// The chosen ids are saved as JSON text. With none chosen the count is 0 and Next
			// stays on this screen.
			Assert.Equal("{\"Grupos\":[2]}", PlayerPrefs.GetString("Grupos"));
			Assert.Contains("Count: 30 questions", screen);
			Assert.Contains("[Next] Next #1966B2", screen);
			Assert.Contains("== ModoJogo", Do("click Next"));
		}

		[Fact]
		public void ModeSetsChancesAndSound()
		{
			ToModes();
			Assert.Contains("(x) Facil", screen);
			// The modes act as a toggle group, so picking one unchecks the last. Chances becomes 2
			// for Normal, 1 for Dificil and 0 for Treino.
			Do("toggle Normal");
			Assert.Equal(2, PlayerPrefs.GetInt("Chances"));
			Assert.Contains("( ) Facil", screen);
			Do("toggle Dificil");
			Assert.Equal(1, PlayerPrefs.GetInt("Chances"));
			Do("toggle Treino", "toggle Sound");
			Assert.Equal(0, PlayerPrefs.GetInt("Chances"));
			// Turning the Sound toggle off stores 0 in Som.
			Assert.Equal(0, PlayerPrefs.GetInt("Som"));
			Assert.Contains("== Training", Do("click Begin"));
		}

		[Fact]
		public void FifteenRightAnswersOpenCadastroWithScoreAndTime()
		{
			PlayQuiz();
			Assert.Contains("== Cadastro", screen);
			// One group of two halves the score; a few frames a question cost next to nothing.
			Assert.InRange(PlayerPrefs.GetInt("Score"), 49000, 50000);
			Assert.True(PlayerPrefs.GetInt("Time") > 0);
		}

		[Fact]
		public void AWrongAnswerOrTheClockEndsTheGame()
		{
			ToModes();
			Do("toggle Normal", "click Begin");
			Do("click " + Answer(true), "click Continue");
			Do("click " + Answer(false));
			Assert.Contains("[GameOver]", screen);
			// A wrong answer after a right one in Normal mode already shows GameOver and resets
			// Progreso to 0.
			Assert.Equal(0, PlayerPrefs.GetInt("Progreso"));
			Assert.Contains("== Grupos", Do("click GameOver"));
			// Waiting without answering runs the question clock down to 0, which ends the game the
			// same way.
			Do("click Next", "click Begin", "wait 50");
			Assert.Contains("Clock: 0", screen);
			Assert.Contains("[GameOver]", screen);
		}

		[Fact]
		public void LifelinesAndPopups()
		{
			ToModes();
			Do("click Begin", "click Half");
			Assert.Equal(2, Regex.Matches(screen, @"\[Answer").Count);
			// Half leaves two answer buttons and lowers its count to 2.
			Assert.Contains("HalfCount: 2", screen);
			Do("click Universitarios");
			Assert.Equal(2, Regex.Matches(screen, @"\[Answer").Count);
			Assert.Contains("UniversitariosCount: 3", screen);
			for (int i = 2; i >= 0; i--) {
				string question = Line("Question");
				// Each skip brings a different question and lowers SkipCount by one.
				Do("click Skip");
				Assert.NotEqual(question, Line("Question"));
				Assert.Contains("SkipCount: " + i, screen);
			}
			// Once skips run out the button turns red, and a fresh question shows all four
			// answers.
			Assert.Contains("[Skip] Skip #FF0000", screen);
			Assert.Equal(4, Regex.Matches(screen, @"\[Answer").Count);

			string picture = Line("Picture");
			Do("click Zoom");
			Assert.Contains("[ZoomOut]", screen);
			Assert.Equal(picture, Line("ZoomImage"));
			Assert.DoesNotContain("[ZoomOut]", Do("click ZoomOut"));
			Assert.Contains("[No]", Do("click Stop"));
			Assert.DoesNotContain("[No]", Do("click No"));
			// Stop only asks: No closes the popup, while Yes returns to Start with Score reset to
			// 0.
			Assert.Contains("== Start", Do("click Stop", "click Yes"));
			Assert.Equal(0, PlayerPrefs.GetInt("Score"));
		}

		[Fact]
		public void TrainingRunsThirtyQuestionsThenShowsTheCount()
		{
			ToModes();
			Do("toggle Treino", "click Begin");
			string marks = string.Empty, zoomed = null;
			for (int i = 0; i < 30; i++) {
				// Zooms the first question that has a picture, once, to check the zoom view shows
				// the same image.
				if (zoomed == null && Line("Picture") != string.Empty) {
					zoomed = Line("Picture");
					Do("click Zoom");
					Assert.Equal(zoomed, Line("ZoomImage"));
					Do("click ZoomOut");
				}
				// Every third answer (i = 0, 3, 6, ...) is wrong, so 10 miss and 20 hit.
				Do("click " + Answer(i % 3 != 0));
				// After an answer, OnGUI lists one mark for each earlier answer, so marks is
				// extended only after the check.
				Assert.Equal(marks.Trim(), Line("OnGUI"));
				marks += i % 3 != 0 ? " green" : " red";
				if (i < 29) Do("click Continue");
			}
			Assert.NotNull(zoomed);
			Assert.Contains("[Continue] You got 20 of 30 right!", screen);
			Assert.Contains("== Grupos", Do("click Continue"));
			Assert.Contains("== Start", Do("click Next", "click Begin", "click Stop", "click Yes"));
		}

		[Fact]
		public void OnlySquarePicturesAreStretched()
		{
			// Addition holds square pictures in cards 44 (level 2) and 57 (level 3), wide ones in
			// cards 31 (level 1) and 53 (level 3).
			Do("click en", "click Play", "toggle Addition", "click Next", "click Begin");
			Cards quiz = InScene<Cards>();
			// Eleven right answers reach question 12, the first at level 3, where cards 57 and 53
			// sit.
			for (int i = 0; i < 11; i++) Do("click " + Answer(true), "click Continue");
			// A square picture is stretched to (2,1,1); a wide one keeps a scale of one.
			Assert.Equal(new Vector3(2, 1, 1), Show(quiz.order, 57, "click Skip", quiz.imagem));
			Assert.Equal(Vector3.one, Show(quiz.order, 53, "click Skip", quiz.imagem));

			// Answering the first training question makes Continue draw the next card, right or
			// wrong.
			Do("click Stop", "click Yes", "click Play", "click Next", "toggle Treino", "click Begin", "click Answer1");
			Training training = InScene<Training>();
			Assert.Equal(new Vector3(2, 1, 1), Show(training.order, 44, "click Continue", training.imagem));
			Do("click Answer1");
			Assert.Equal(Vector3.one, Show(training.order, 31, "click Continue", training.imagem));
		}

		[Fact]
		public void RankingsAreKeptOffline()
		{
			PlayQuiz();
			Assert.Contains("Score: " + PlayerPrefs.GetInt("Score") + " points", screen);
			// Time prints as minutes, seconds and a three-digit millisecond part ending in 0.
			Assert.Matches("Time: 0min [0-9]{2}s [0-9]{2}0ms", screen);
			Do("type Institute UFX", "type Country Brazil", "click Send");
			// Send with no name stores nothing.
			Assert.Equal(0, new DataServiceRanking("DataBaseSend.db").Count());
			Do("type Name Ann", "click Send");
			Assert.Equal(1, new DataServiceRanking("DataBaseSend.db").Count());
			// A named send saves the row to the local store and removes the Score preference.
			Assert.False(PlayerPrefs.HasKey("Score"));
			// Offline rows come from the local store, with no space after the rank number.
			Assert.Matches("RankingFacil: 1:Ann - UFX - Brazil - [0-9]+ - [0-9]+\n\n", Do("click Refresh"));
			Assert.Contains("Score: 0 points", screen);
			Do("click Normal");
			// Normal replaces the Facil list with its own, which is empty here.
			Assert.Contains("RankingNormal: \n", screen);
			Assert.DoesNotContain("RankingFacil", screen);
		}

		[Fact]
		public void RankingsOnlineReplayKeptResultsAndShowTheServersOrder()
		{
			PlayQuiz();
			// Score and Time are kept so the expected server order can be worked out later.
			Ranking ann = new Ranking { user = "Ann", Score = PlayerPrefs.GetInt("Score"), Time = PlayerPrefs.GetInt("Time") };
			Do("type Name Ann", "type Institute UFX", "type Country Brazil", "click Send");
			using (RankingServer server = new RankingServer()) {
				// A new host pointed at a local ranking server posts the row kept offline and
				// leaves the local store empty.
				host = new Host(dir, server.url);
				Do(string.Empty);
				PlayQuiz(true);
				Assert.Contains("Posted Save", screen);
				Assert.Equal(0, new DataServiceRanking("DataBaseSend.db").Count());
				// Online rows print with a space after the rank number, which sets them apart from
				// local rows.
				Assert.Matches("RankingFacil: 1: Ann - UFX - Brazil - [0-9]+ - [0-9]+\n\n", Do("click Refresh"));
				Ranking bob = new Ranking { user = "Bob", Score = PlayerPrefs.GetInt("Score"), Time = PlayerPrefs.GetInt("Time") };
				// The server ranks the higher score first and, on equal scores, the lower time
				// first.
				bool annFirst = ann.Score > bob.Score || (ann.Score == bob.Score && ann.Time <= bob.Time);
				Do("type Name Bob", "click Send");
				Assert.Matches("RankingFacil: 1: " + (annFirst ? "Ann" : "Bob") + " .*\n2: " + (annFirst ? "Bob" : "Ann") + " .*\n\n", screen);
				Assert.Contains("RankingNormal: \n", Do("click Normal"));
			}
		}

		[Fact]
		public void NavigationExitsSceneButtonsAndLinks()
		{
			Do("click en");
			// Site is reported by the host as an OpenURL line.
			Assert.Contains("OpenURL https://", Do("click Site"));
			Assert.Contains("== Start", Do("click Play", "click Back"));
			Do("click Play");
			// Rankings blocks leaving while an upload runs.
			Exit.exitAllowed = false;
			// Escape stays on Grupos while exitAllowed is false and goes back to Start once it is
			// true.
			Assert.Contains("== Grupos", Do("key Escape"));
			Exit.exitAllowed = true;
			Assert.Contains("== Start", Do("key Escape"));
			Do("click Exit");
			// Exit shows up as the host's quit flag.
			Assert.True(host.quit);
		}

		[Fact]
		public void SpaceTakesAScreenshotNamedBySceneAndTime()
		{
			// The screenshot file name is the active scene's name, followed by digits and dots,
			// then .png.
			Assert.Matches(@"CaptureScreenshot .*PreLoad[0-9.]+\.png", Do("key Space"));
		}
	}
}
