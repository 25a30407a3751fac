/*
 * Serializable arena progress: the current wave (starting at 1), the wave that last generated the
 * market (-1 for none), station level, market stock and mercenaries.
 */
using System;
using System.Collections.Generic;
[Serializable]
public class ArenaPlayerData
{
    public int waveNumber;
    public int lastMarketGeneration = -1;
    public int currStationLevel;
    public List<MarketItem> currMarket;
    public List<AIMercenaryCharacter> aiMercs;
    public ArenaPlayerData()
    {
        waveNumber = 1;
    }
}
