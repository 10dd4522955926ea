/*
 * Contract for a named feature that FormTools drives through start, update and stop calls.
 */
namespace DiabloTools {
	interface Hack {
		string name();
		void start(FormTools parentForm);
		void update(FormTools parentForm);
		void stop(FormTools parentForm);
	}
}
