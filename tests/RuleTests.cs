/*
 * Checks hand rating without the table: ChiMauBinh must name each kind of hand and keep in
 * bobaiChi just the cards that make it, and CheckCardsResult must find the best hand among up to
 * seven cards. Parallel tests are off for the assembly because the table tests share static state
 * such as Table.view and the engine's frame count.
 */
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RuleTests
{
    // Card id = rank * 4 + suit; rank 0 is the 2, 12 the ace.
    [Fact]
    public void ChiMauBinhRatesEachKindOfHandAndKeepsTheCardsThatMakeIt()
    {
        (byte[] cards, Chi chi, byte[] best)[] hands =
        {
            (new byte[] { 0, 4, 8, 12, 16 }, Chi.ThungPhaSanh, new byte[] { 0, 4, 8, 12, 16 }),
            (new byte[] { 48, 1, 5, 9, 13 }, Chi.Sanh, new byte[] { 48, 1, 5, 9, 13 }),
            (new byte[] { 20, 21, 22, 23, 40 }, Chi.TuQuy, new byte[] { 20, 21, 22, 23 }),
            (new byte[] { 20, 21, 22, 40, 41 }, Chi.CuLu, new byte[] { 20, 21, 22, 40, 41 }),
            (new byte[] { 2, 10, 22, 34, 50 }, Chi.Thung, new byte[] { 2, 10, 22, 34, 50 }),
            (new byte[] { 21, 22, 23, 40 }, Chi.Sam, new byte[] { 21, 22, 23 }),
            (new byte[] { 40, 41, 8, 9, 51 }, Chi.Thu, new byte[] { 40, 41, 8, 9 }),
            (new byte[] { 3, 44, 45 }, Chi.Doi, new byte[] { 44, 45 }),
            (new byte[] { 0, 5, 10, 15, 46 }, Chi.MauThau, new byte[] { 46 }),
            (new byte[] { 0, 5, 10, 15 }, Chi.MauThau, new byte[] { 15 }),
        };
        // Example: 48 is rank 12, the ace, and 1, 5, 9, 13 are ranks 0 to 3, so the ace plays low
        // and, with mixed suits, makes Sanh.
        foreach (var hand in hands)
        {
            ChiMauBinh rating = new ChiMauBinh(hand.cards);
            Assert.Equal(hand.chi, rating.GetResult());
            // Asked twice, so a first call must not change what the rating reports.
            Assert.Equal(hand.chi, rating.GetResult());
            Assert.Equal(hand.best, rating.bobaiChi.ToArray());
        }
        // Four of a suit, or four in a row, is neither a flush nor a straight.
        Assert.Equal(Chi.MauThau, new ChiMauBinh(new byte[] { 0, 4, 8, 12 }).GetResult());
    }

    [Fact]
    public void CheckCardsResultFindsTheBestFiveOfSeven()
    {
        GamePlayXitoView view = new GamePlayXitoView();
        // 1, 9, 21, 33 and 45 all have suit 1, a flush; no five ranks here run in a row.
        Assert.Equal(Chi.Thung, view.CheckCardsResult(new byte[] { 1, 9, 21, 33, 45, 4, 8 }));
        // Ranks 0 to 4 in mixed suits make a straight, which beats the pair of aces 51 and 50.
        Assert.Equal(Chi.Sanh, view.CheckCardsResult(new byte[] { 0, 5, 10, 15, 16, 51, 50 }));
        Assert.Equal(Chi.Doi, view.CheckCardsResult(new byte[] { 0, 1, 10, 15 }));
    }
}
