/*
 * xUnit tests of GetRandomUnit's overloads on the Tigris lobby. Every pick must begin with the
 * first two letters of the player's civ and an underscore. Picks fall back to older ages and skip
 * advisors. Empty lists, an unknown civ with the stage overload, and an unhandled stage all throw.
 * Picks are random, so the fixed-answer checks repeat twenty times.
 */
using System;
using System.Collections.Generic;
using Xunit;

public class RandomUnitTests
{
    [Fact]
    public void EveryFormPicksAUnitOfThePlayersCiv()
    {
        var map = ChallengeMapTests.Load();
        for (int nPlayer = 1; nPlayer <= 8; nPlayer++)
        {
            // A Greek civ, for instance, gives the prefix Gr_.
            string szPrefix = map.GetPlayerCiv(nPlayer).Substring(0, 2) + "_";
            var units = new List<string>();
            for (int i = 0; i < 20; i++)
            {
                foreach (EnumGameOfUnit stage in Enum.GetValues(typeof(EnumGameOfUnit)))
                {
                    units.Add(map.GetRandomUnit(nPlayer, stage));
                    units.Add(map.GetRandomUnit(nPlayer, stage, true));
                }
                // Cycles the minimum age from 1 to 4 against a maximum of 4 and alternates the
                // flag.
                units.Add(map.GetRandomUnit(nPlayer, 1 + i % 4, 4, i % 2 == 0));
            }
            Assert.All(units, szUnit => Assert.StartsWith(szPrefix, szUnit));
        }
    }

    [Fact]
    public void APickFallsBackToOlderAgesAndSkipsAdvisors()
    {
        // Player 9 is added with a civ the picks do not know.
        var map = ChallengeMapTests.Load("player 9 Atlantean 1");

        for (int i = 0; i < 20; i++)
        {
            // no Egyptian infantry of age 4, nor of age 3: age 2
            Assert.Equal("Eg_Inf_Axeman", map.GetRandomUnit(5, new List<RandomInfo> { new RandomInfo { MinAge = 4, MaxAge = 4, ThisFactory = FactorySubType.INF01 } }));
            // no siege in age 1: ages 1 to 4
            Assert.StartsWith("Gr_Sie_", map.GetRandomUnit(1, 1, 1, new List<FactorySubType> { FactorySubType.SIE01 }));
            // the age-3 advisor Cav_Hetairoi is never picked
            Assert.Equal("Gr_Cav_Prodromos", map.GetRandomUnit(1, 3, 3, new List<FactorySubType> { FactorySubType.CAV01 }));
        }
        // an unknown civ picks from the first civ's units
        Assert.Equal("Gr_Inf_Hoplite", map.GetRandomUnit(9, 1, 1, new List<FactorySubType> { FactorySubType.INF01 }));
    }

    [Fact]
    public void EmptyListsUnknownCivsAndStagesThrow()
    {
        // The age-range overload falls back to the first civ for this player, but the stage
        // overload throws for it.
        var map = ChallengeMapTests.Load("player 9 Atlantean 1");

        Assert.Throws<Exception>(() => map.GetRandomUnit(1, new List<RandomInfo>()));
        Assert.Throws<Exception>(() => map.GetRandomUnit(1, 1, 4, new List<FactorySubType>()));
        Assert.Throws<Exception>(() => map.GetRandomUnit(9, EnumGameOfUnit.Early));
        // A cast value outside the handled stages is expected to throw.
        Assert.Throws<Exception>(() => map.GetRandomUnit(8, (EnumGameOfUnit)3));
    }
}
