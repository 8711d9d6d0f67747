// Stand-in for the Unibill billing plug-in with no store behind it: a purchase is unpaid unless a test's own call sets the next answer.
using System;
using System.Collections.Generic;

public class PurchasableItem {
    public string Id, name;
}

public class PurchaseEvent {
    public PurchasableItem PurchasedItem;
    public string Receipt;
}

public static class Unibiller {
    public enum Answer { Unpaid, Paid, Cancelled }

    public static Queue<Answer> nextAnswers = new Queue<Answer>();
    public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
    public static event Action<PurchasableItem> onPurchaseCancelled, onPurchaseFailed;
    public static event Action<bool> onTransactionsRestored;
    static Dictionary<string, int> purchases = new Dictionary<string, int>();

    public static void initiatePurchase(string id) {
        var item = new PurchasableItem { Id = id, name = id };
        nextAnswers.TryDequeue(out var answer);
        if (answer == Answer.Paid) {
            purchases[id] = GetPurchaseCount(item) + 1;
            onPurchaseCompleteEvent?.Invoke(new PurchaseEvent { PurchasedItem = item, Receipt = Guid.NewGuid().ToString() });
        } else if (answer == Answer.Cancelled) {
            onPurchaseCancelled?.Invoke(item);
        } else {
            onPurchaseFailed?.Invoke(item);
        }
    }

    public static int GetPurchaseCount(PurchasableItem item) => purchases.GetValueOrDefault(item.Id);

    /// <summary>
    /// Reports success at once with no store behind it; the real plug-in can report failure.
    /// </summary>
    public static void restoreTransactions() {
        onTransactionsRestored?.Invoke(true);
    }

    public static void clearTransactions() {
        purchases.Clear();
    }
}
