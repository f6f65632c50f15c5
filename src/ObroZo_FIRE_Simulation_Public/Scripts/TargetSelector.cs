/*
 * Picks a random knight within the archer's maxRange. When any targeting modifier is nonzero,
 * in-range knights are scored and only the lowest-scoring tenth (at least one) is kept before the
 * random pick; otherwise every in-range knight is equally likely.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class TargetSelector
{
	private struct ScoredKnight
	{
		public float score;
		public Knight knight;

		public ScoredKnight(float score, Knight knight)
		{
			this.score = score;
			this.knight = knight;
		}
	}

	public static bool TrySelect(Transform archer, List<Knight> targets, out Knight target)
	{
		if (targets.Count == 0) {
			target = null;
			return false;
		}

		ArcherSettings settings = SimulationSettings.Instance.archerFormationSettings;
		float sqrMaxRange = Mathf.Pow(settings.maxRange, 2);
		List<ScoredKnight> scoredTargets = new List<ScoredKnight>();
		foreach (Knight knight in targets)
		{
			if ((archer.position - knight.GetTargetTransform().position).sqrMagnitude < sqrMaxRange) {
				float score = ScoreKnight(archer, knight, settings);
				scoredTargets.Add(new ScoredKnight(score, knight));
			}
		}

		if (ModifiersAdded())
		{
			// For 25 knights in range 2 are kept; for 5, Mathf.Max raises 0 to 1 so only the
			// lowest score remains; an empty list stays empty and is caught below.
			scoredTargets = scoredTargets.OrderBy(knight => knight.score).Take(Mathf.Max(1, scoredTargets.Count / 10)).ToList();
		}

		if (scoredTargets.Count == 0) {
			target = null;
			return false;
		}
		
		ScoredKnight selected = scoredTargets[Randomizer.Range(0, scoredTargets.Count)];
		target = selected.knight;
		return true;
	}

	private static float ScoreKnight(Transform archer, Knight knight, ArcherSettings settings)
	{
		// With no modifiers every score would be 0, so the scoring work is skipped.
		if (!ModifiersAdded()) return 0;

		float score = 0;
		Transform knightTransform = knight.GetTargetTransform();

		if (settings.distanceMod != 0)
		{
			// Lower scores are kept, so a positive modifier penalises the measured quantity and a
			// negative one favours it; each divisor scales its term before weighting.
			score += ((knightTransform.position - archer.position).sqrMagnitude * settings.distanceMod) / 40000;
		}
		if (settings.forwardMod != 0)
		{
			score += (Vector3.Cross(archer.forward, knightTransform.position - archer.position).sqrMagnitude * settings.forwardMod) / 25;
		}
		if (settings.flankingMod != 0)
		{
			// The angle between the archer-to-knight direction and the knight's facing runs 0 to
			// 180, so dividing by 180 maps it to 0 to 1; 0 means the knight faces directly away
			// from the archer.
			score += (Vector3.Angle((knightTransform.position - archer.position), knightTransform.forward) * settings.flankingMod) / 180;
		}
		if (settings.clusterMod != 0)
        {
			score += knight.CountNeighbours() * settings.clusterMod / 9;
		}

		return score;
	}

	private static bool ModifiersAdded()
	{
		ArcherSettings settings = SimulationSettings.Instance.archerFormationSettings;
		return settings.distanceMod != 0 || settings.forwardMod != 0 || settings.flankingMod != 0 || settings.clusterMod != 0;
	}
}
