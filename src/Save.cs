/*
 * Serializable record of nickname, last and best scores and kills, control choice, tutorial flag
 * and play counters.
 */
using System;

[Serializable()]
public class Save {

  public string nickname;
  public int lastScore;
  public int bestScore;
  public int lastKill;
  public int bestKill;
  public int currentControl;
  public int emote;
  public bool hasSeenTuto;
  public int nbParties;
  public bool extralife;
}
