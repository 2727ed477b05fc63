/*
 * Exercises the card, ranking and text services directly, without the host or any scene. The
 * constructor points Application.persistentDataPath at a new temporary folder and Dispose deletes
 * that folder with its contents, so databases written by one test don't reach the next.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Quiz.Tests
{
	public class DataTests : IDisposable
	{
		public DataTests() { Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName; }

		public void Dispose() { Directory.Delete(Application.persistentDataPath, true); }

		[Fact]
		public void CardsComeFromTheChosenGroupsAndLevelInANewOrder()
		{
			DataServiceCard cards = new DataServiceCard("DataBase-Organic_Reactions_en.db");
			// GetCards reads the Grupos preference on each call, so changing it below changes the
			// result without building a new service.
			PlayerPrefs.SetString("Grupos", "{\"Grupos\":[2]}");
			Assert.Equal(30, cards.GetCards().Count(c => c.grupo_id == 2));
			Assert.Equal(30, cards.GetCards().Count());
			// With a level argument, cards must match both a chosen group and that nivel_id: group
			// 2 has 8 of its 30 cards at level 3.
			Assert.All(cards.GetCards(3), c => Assert.True(c.grupo_id == 2 && c.nivel_id == 3));
			Assert.Equal(8, cards.GetCards(3).Count());
			Assert.Equal("Medium", cards.GetLevel(2).Single().nome);

			// An empty group list removes the group filter, giving all 60 cards.
			PlayerPrefs.SetString("Grupos", "{\"Grupos\":[]}");
			Assert.Equal(60, cards.GetCards().Count());
			// Two calls return the same ids in different orders, so each call shuffles afresh.
			Assert.NotEqual(cards.GetCards().Select(c => c.id), cards.GetCards().Select(c => c.id));
		}

		[Fact]
		public void RankingsAreOrderedRemovedAndCleared()
		{
			DataServiceRanking store = new DataServiceRanking("DataBaseSend.db");
			store.CreateRanking("Ann", "UFX", "Brazil", 100, 50, 1);
			store.CreateRanking("Bob", "UFX", "Brazil", 200, 70, 1);
			store.CreateRanking("Cid", "UFX", "Brazil", 200, 60, 1);
			store.CreateRanking("Dan", "UFX", "Brazil", 900, 10, 2);
			// GetRanking keeps only rows whose last argument matches, sorted by score, highest
			// first, then by the fifth argument, lowest first: the 200 with 60 beats the 200 with
			// 70, and the 100 comes last.
			Assert.Equal(new[] { "Cid", "Bob", "Ann" }, store.GetRanking(1).Select(r => r.user));
			Assert.Equal("Cid - UFX - Brazil - 200 - 60", store.GetRanking(1).First().ToString());

			store.RemoveRanking(store.GetRanking(1).First().id);
			Assert.Equal(new[] { "Bob", "Ann" }, store.GetRanking(1).Select(r => r.user));
			// Count covers every level, so removing one row leaves 3. CreateDB then empties the
			// store.
			Assert.Equal(3, store.Count());
			store.CreateDB();
			Assert.Equal(0, store.Count());
		}

		[Fact]
		public void AMissingTextKeySaysSo()
		{
			LocalizationManager texts = new GameObject("Texts").AddComponent<LocalizationManager>();
			texts.LoadLocalizedText("pt.json");
			Assert.True(texts.GetIsReady());
			Assert.Equal("{0} pontos", texts.GetLocalizedValue("bit_points"));
			// A missing key returns this fixed message rather than null or an exception.
			Assert.Equal("Localized text not found", texts.GetLocalizedValue("nope"));
		}
	}
}
