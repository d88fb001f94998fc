using UnityEngine;
using Xunit;

/// <summary>J11 (walk where clicked).</summary>
public class PlayerTests : GameTest {

	[Fact]
	public void ClickOnGroundWalksThePlayerThereAndCountsTheDistance() {
		var rig = PlayerRig.Build(Vector3.zero);
		HeadlessHost.Step(2);
		var spot = new Vector3(6, 0, 8);
		rig.Click(spot);
		Assert.True(Vector3.Distance(rig.followTarget.position, spot) < 0.01f);
		Assert.True(HeadlessHost.RunUntil(() => Vector3.Distance(rig.playerObject.transform.position, spot) < 0.05f, 3));
		HeadlessHost.Step(5);
		Assert.InRange(rig.player.distanceTravelledInWorld, 9.9f, 10.1f);
	}
}
