/*
 * Holds per-player state for a round: the Photon player and team, per-key scores, a ready flag,
 * loot fields and the areas held. score is the number of held area IDs.
 */
using Photon.Realtime;
using System.Collections.Generic;
using UnityEngine;

public class TWAtt
{
    public Player player;
    public TeamType team;
    public Dictionary<string, int> ScoreDatil;
    public TWArea InitArea;
    public bool Ready;
    public TWArea StartArea;
    public TWArea LootArea;
    public int lootScore;
    public bool IsLoot;
    public Texture2D Icon;
    public List<int> HasArea;
    public int score
    {
        get
        {
            return HasArea.Count;
        }
    }

    public TWAtt(Player _player, TeamType _team)
    {
        player = _player;
        team = _team;
        ScoreDatil = new Dictionary<string, int>();
        Ready = false;
        HasArea = new List<int>();
    }

    public void AddArea(int id)
    {
        // Duplicate IDs are ignored, so each held area counts once toward score.
        if (!HasArea.Contains(id))
        {
            HasArea.Add(id);
        }
    }

    public void RemoveArea(int id)
    {
        HasArea.Remove(id);
    }
    public void SetQue(string key, int score)
    {
        // Adds the key when it is missing, then writes the score, so a later call with the same
        // key replaces the earlier value.
        if (!ScoreDatil.ContainsKey(key))
        {
            ScoreDatil.Add(key, 0);
        }
        ScoreDatil[key] = score;

    }
    public void ReadyInit()
    {
        Ready = false;
    }
    public void GetReady()
    {
        Ready = true;
    }
}
