using System.Collections.Generic;

namespace Util {
	/// <summary>
	/// Hands out every card once in random order, then reshuffles for the next round.
	/// </summary>
	public class Deck<T> {
		readonly List<T> cards_;
		readonly List<T> pile_ = new List<T>();

		public Deck(IList<T> cards) {
			cards_ = new List<T>(cards);
		}

		public T drawNext() {
			if (pile_.Count == 0) {
				pile_.AddRange(cards_);
				for (int i = pile_.Count - 1; i > 0; i--) {
					// randIntUpto can give its bound when randFloat returns exactly 1.
					int j = System.Math.Min(i, RandomMgr.Instance.gen_.randIntUpto(i + 1));
					T card = pile_[i];
					pile_[i] = pile_[j];
					pile_[j] = card;
				}
			}
			T next = pile_[pile_.Count - 1];
			pile_.RemoveAt(pile_.Count - 1);
			return next;
		}
	}
}
