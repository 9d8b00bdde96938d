/*
 * Starts from a fresh save, changes coins and spends a life, then checks that both survive a
 * restart. A spent life comes back 30 minutes later, counted while the game runs and across
 * restarts. Time spent away is read from the saved LastTick.
 */
using System;
using UnityEngine;
using Xunit;

public class ManagerTests
{
	[Fact]
	public void CoinsAndLives_SurviveRestart_AndASpentLifeComesBack()
	{
		string dir = TestGame.Fresh();
		Manager manager = TestGame.Start(dir);
		Assert.Equal(5, manager.Lifes);
		manager.Coins += 40;
		int coins = manager.Coins;
		manager.Lifes--;
		Engine.RunSeconds(60);
		Assert.Equal(4, manager.Lifes);
		// One minute into the 30-minute refill leaves about 1740 seconds; the range absorbs frame
		// timing.
		Assert.InRange(manager.Seconds, 30 * 60 - 61, 30 * 60 - 58);

		manager = TestGame.Restart(dir);
		Assert.Equal(coins, manager.Coins);
		Assert.Equal(4, manager.Lifes);
		Engine.RunSeconds(manager.Seconds - 3);
		Assert.Equal(4, manager.Lifes);
		Engine.RunSeconds(6);
		Assert.Equal(5, manager.Lifes);
		Engine.RunSeconds(10);
		Assert.Equal(5, manager.Lifes);
		Assert.Equal(30 * 60, manager.Seconds);

		// Away from the game: 31 minutes bring a life, two days the rest.
		manager.Lifes = 2;
		// Backdating LastTick by 31 minutes refills one life and puts the timer about a minute
		// into the next one.
		BetterPrefs.SetDateTime("LastTick", DateTime.Now.AddMinutes(-31));
		manager = TestGame.Restart(dir);
		Engine.RunSeconds(1);
		Assert.Equal(3, manager.Lifes);
		Assert.InRange(manager.Seconds, 30 * 60 - 63, 30 * 60 - 61);
		// Two days away refill the lives to 5.
		BetterPrefs.SetDateTime("LastTick", DateTime.Now.AddDays(-2));
		manager = TestGame.Restart(dir);
		Engine.RunSeconds(3);
		Assert.Equal(5, manager.Lifes);
	}
}
