/*
 * Tests the game rules directly on State objects, with each test building a position through At
 * and calling phase-checked operations: Roll moves the phase to move, Move moves it to action, and
 * End returns it to roll. Illegal calls are expected to throw a plain Exception, sometimes with an
 * exact message.
 */
using System;
using System.Linq;
using System.Web.Script.Serialization;
using Xunit;

public class RulesTests {
  /// <summary>
  /// Always starts from Rules.Start(7), so the card indices and supply totals asserted below depend
  /// on the state it produces.
  /// </summary>
  static State At(int pos, string phase, int active = 0) { var s = Rules.Start(7); s.active = active; s.heroes[active].pos = pos; s.phase = phase; return s; }

  [Fact] public void RollGivesLysOneMoreAndSpendsTheHelpBoost() {
    var s = At(0, "roll", 3); s.heroes[3].boost = 2;
    Rules.Roll(s);
    // Hero 3 gets one extra plus the boost of 2, so maxMove is die + 3. The boost is consumed, and
    // rolling again in the move phase throws.
    Assert.InRange(s.die, 1, 6); Assert.Equal(s.die + 3, s.maxMove); Assert.Equal(0, s.heroes[3].boost); Assert.Equal("move", s.phase);
    Assert.Throws<Exception>(() => Rules.Roll(s));
  }

  [Fact] public void MovePastSpaceZeroDeliversAndTheLandingSpaceActs() {
    var s = At(34, "move"); s.maxMove = 6; s.found.Add(0); s.heroes[0].bag.Add(0);
    // Moving 7 exceeds maxMove 6. Moving 3 from space 34 lands on space 1, a 36-space loop, adding
    // a lap and moving bag item 0 into restored.
    Assert.Throws<Exception>(() => Rules.Move(s, 7));
    Rules.Move(s, 3);
    var h = s.heroes[0];
    Assert.Equal(1, h.pos); Assert.Equal(1, h.lap); Assert.Empty(h.bag); Assert.Equal(new[] { 0 }, s.restored);
    Assert.Equal(8 + 2 + 2, s.supply); Assert.Equal(13, s.hope); Assert.Equal("action", s.phase);
  }

  [Fact] public void SeraTakesOnePressureLessFromAnEncounter() {
    var s = At(3, "move", 2); s.maxMove = 1; s.events = new[] { 1 }.ToList(); // Patrol checkpoint: pressure +2
    // With hero 2 active, the encounter's +2 lands as 1.
    Rules.Move(s, 1);
    Assert.Equal(1, s.pressure); Assert.Equal("Patrol checkpoint", s.lastTitle);
  }

  [Fact] public void RecoverPaysItsCostAndTheSecondSixWaitForACircuit() {
    var s = At(6, "action");
    // Section 1 costs 1 supply, taking supply from 8 to 7. Once it is taken, Available returns -1
    // and a repeat throws. On lap 1 section 7 opens at cost 2, more than the supply of 1.
    Assert.Equal(1, Rules.Available(s)); Assert.Equal(1, Rules.Cost(s, 1));
    Rules.Recover(s);
    Assert.Equal(7, s.supply); Assert.Equal(new[] { 1 }, s.heroes[0].bag); Assert.Equal(-1, Rules.Available(s));
    Assert.Throws<Exception>(() => Rules.Recover(s));
    s.heroes[0].lap = 1; s.supply = 1;
    Assert.Equal(7, Rules.Available(s)); Assert.Equal(2, Rules.Cost(s, 7));
    Assert.Equal("Not enough supplies.", Assert.Throws<Exception>(() => Rules.Recover(s)).Message);
  }

  [Fact] public void HelpCostsOneSupplyOnceATurn() {
    var s = At(0, "action");
    // Helping the active hero throws.
    Assert.Throws<Exception>(() => Rules.Help(s, 0));
    Rules.Help(s, 2);
    Assert.Equal(7, s.supply); Assert.Equal(2, s.heroes[2].boost);
    Assert.Throws<Exception>(() => Rules.Help(s, 1));
  }

  [Fact] public void GuideOnlyAfterRollingOtherAlliesAnyLivePhase() {
    var s = At(0, "roll"); s.hand.Add("Guide");
    // Guide at index 2 is refused before rolling, while the card at index 1 plays in the roll
    // phase. After the roll, Guide has shifted to index 1.
    Assert.Throws<Exception>(() => Rules.Card(s, 2));
    Rules.Card(s, 1); // Cache
    Assert.Equal(12, s.supply);
    Rules.Roll(s); int range = s.maxMove;
    Rules.Card(s, 1); // Guide
    Assert.Equal(range + 2, s.maxMove); Assert.Equal(new[] { "Shelter" }, s.hand);
  }

  [Fact] public void EndTurnPassesOnAndRoundsRaisePressureUntilRound60() {
    var s = At(0, "action");
    Rules.End(s);
    Assert.Equal(1, s.active); Assert.Equal("roll", s.phase); Assert.Equal(1, s.round);
    // Only the last hero's End wraps to hero 0, advances the round and adds pressure. Ending round
    // 60 loses.
    s.active = 3; s.round = 2; s.phase = "action"; Rules.End(s);
    Assert.Equal(0, s.active); Assert.Equal(3, s.round); Assert.Equal(1, s.pressure);
    s.active = 3; s.round = 60; s.phase = "action"; Rules.End(s);
    Assert.Equal("lost", s.phase);
  }

  [Fact] public void AllTwelveRestoredWinsHopeZeroOrPressure18Loses() {
    // Eleven of twelve sections are restored and hero 2 carries the last, so this card play
    // completes the set. After a win any card play throws.
    var s = At(0, "action"); s.found = Enumerable.Range(0, 12).ToList(); s.restored = Enumerable.Range(0, 11).ToList(); s.heroes[2].bag.Add(11); s.hand.Add("Courier");
    Rules.Card(s, 2);
    Assert.Equal("won", s.phase);
    Assert.Throws<Exception>(() => Rules.Card(s, 0));
    // A card play runs the loss check on hope 0 and on pressure above the limit.
    s = At(0, "action"); s.hope = 0; Rules.Card(s, 1);
    Assert.Equal("lost", s.phase);
    s = At(0, "action"); s.pressure = 21; Rules.Card(s, 0);
    Assert.Equal("lost", s.phase);
  }

  [Fact] public void ASaveRoundTripsAndATamperedOneIsRejected() {
    var json = new JavaScriptSerializer(); var s = At(6, "action"); Rules.Recover(s);
    var back = json.Deserialize<State>(json.Serialize(s));
    Rules.Validate(back);
    // Identical re-serialised JSON shows that no field is lost. Adding section 1, which hero 0
    // still carries, to restored makes Validate reject the ownership.
    Assert.Equal(json.Serialize(s), json.Serialize(back));
    back.restored.Add(1);
    Assert.Equal("Section ownership mismatch.", Assert.Throws<Exception>(() => Rules.Validate(back)).Message);
  }
}
