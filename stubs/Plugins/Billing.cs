// Stand-in for the store's billing service (in-app purchases): no store is reached; a purchase answers
// unpaid unless a test has called SetPaid(true).
using System;

public static class Billing
{
    static bool paid;

    // host side, not in the store: only tests call it, to make purchases answer paid.
    public static void SetPaid(bool answerPaid)
    {
        paid = answerPaid;
    }

    // Asks the store for productId; onAnswer gets true when it was paid.
    public static void Purchase(string productId, Action<bool> onAnswer)
    {
        onAnswer(paid);
    }
}
