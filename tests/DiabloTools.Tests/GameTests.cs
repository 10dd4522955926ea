/*
 * Runs the forms against a live process named like the game, checking the version found, the
 * counts read on each tick, and the behaviour with no game or a failed read.
 */
using System;
using System.Diagnostics;
using Xunit;

namespace DiabloTools.Tests {
	public class GameTests : FormTest {
		[Theory]
		[InlineData("diablo012", DiabloVersion.V012)]
		[InlineData("diablo013", DiabloVersion.V013)]
		public void tickShowsTheRunningGamesCounts(string game, DiabloVersion version) {
			// startGame returns only after the process has answered all five commands.
			using (Process process = startGame(game, "t", "t", "t", "f", "t")) {
				try {
					FormTools tools = open();
					FormTurn turn = showTurn(tools);
					tick(turn);
					// The first tick is expected to find the game and set version.
					Assert.Equal(version, tools.version);
					tick(turn);
					// After the second tick the counts read from memory are expected to be 4 and
					// 1.
					Assert.Equal(4, get(turn, "totalTurn"));
					Assert.Equal(1, get(turn, "floorTurn"));
				} finally {
					process.Kill();
					// Waiting for exit ensures the process is gone before the next test looks for
					// it by name.
					process.WaitForExit();
				}
			}
		}
		[Fact]
		public void withNoGameVersionStaysUnknownAndNothingIsRead() {
			FormTools tools = open();
			tick(showTurn(tools));
			Assert.Equal(DiabloVersion.Unknown, tools.version);
			// With no handle open, readValue throws rather than reading.
			Assert.Throws<ReadValueException>(() => tools.readValue((IntPtr)0x424170));
		}
		[Fact]
		public void whenAReadFailsTheShownCountsStay() {
			FormTurn turn;
			using (Process process = startGame("diablo012", "t", "t")) {
				turn = showTurn(open());
				tick(turn);
				tick(turn);
				// After this, every read fails, and the third tick must leave the counts as they
				// were at 2 and 2.
				process.Kill();
				process.WaitForExit();
			}
			tick(turn);
			Assert.Equal(2, get(turn, "totalTurn"));
			Assert.Equal(2, get(turn, "floorTurn"));
		}
	}
}
