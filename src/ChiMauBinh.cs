/*
 * Classifies a hand by counting cards per rank and checking suits, testing the strongest Chi
 * first, and keeps in bobaiChi the cards that form the category found. bobaiChi is empty until
 * GetResult runs and is replaced on every call.
 */
using System.Collections.Generic;
using System.Linq;

// Rates 1 to 5 cards; straights and flushes need 5.
public class ChiMauBinh
{
    byte[] cards;

    // The cards that make the result.
    public List<byte> bobaiChi = new List<byte>();

    public ChiMauBinh(byte[] cards)
    {
        this.cards = cards;
    }

    public Chi GetResult()
    {
        int[] count = new int[13];
        foreach (byte card in cards) count[card / 4]++;
        // Ranks held, the largest group first, then the highest rank.
        List<int> ranks = Enumerable.Range(0, 13).Where(r => count[r] > 0).OrderByDescending(r => count[r]).ThenByDescending(r => r).ToList();
        // first and second are the two largest group sizes: for 9-9-9-K-K they are 3 and 2, which
        // gives CuLu.
        int first = count[ranks[0]], second = ranks.Count > 1 ? count[ranks[1]] : 0;
        bool flush = cards.Length == 5 && cards.All(c => c % 4 == cards[0] % 4);
        // A-2-3-4-5 included.
        bool straight = ranks.Count == 5 && (ranks[0] - ranks[4] == 4 || ranks[0] == 12 && ranks[1] == 3);

        Chi chi = Chi.MauThau;
        if (straight && flush) chi = Chi.ThungPhaSanh;
        else if (first == 4) chi = Chi.TuQuy;
        else if (first == 3 && second == 2) chi = Chi.CuLu;
        else if (flush) chi = Chi.Thung;
        else if (straight) chi = Chi.Sanh;
        else if (first == 3) chi = Chi.Sam;
        else if (first == 2 && second == 2) chi = Chi.Thu;
        else if (first == 2) chi = Chi.Doi;

        // groups is how many leading ranks are kept: Thu keeps both pairs, MauThau only the
        // highest card, Doi, Sam and TuQuy the group, and every other category all five ranks.
        int groups = chi == Chi.Thu ? 2 : chi == Chi.MauThau || chi == Chi.Doi || chi == Chi.Sam || chi == Chi.TuQuy ? 1 : 5;
        bobaiChi = cards.Where(c => ranks.IndexOf(c / 4) < groups).ToList();
        return chi;
    }
}
