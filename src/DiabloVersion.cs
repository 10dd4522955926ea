/*
 * Game versions FormTurn checks when choosing memory addresses; Unknown triggers openProcess
 * instead of reads.
 */
namespace DiabloTools {
	public enum DiabloVersion {
		Unknown,
		V012,
		V013,
	}
}
