/*
 * Sets up the quick-mode opening GameState from an ordered card list. It deals 28 cards in a
 * triangle over 7 piles and sends the rest to stock. It then fills each foundation in advance with
 * the low cards of one suit. Those cards are flagged revealed, and later passes use that flag to
 * take them back out of tableau and stock.
 */
using System.Collections.Generic;
using System.Linq;
/// <summary>
/// generate game state, card order and tableStacks for each game mode
/// </summary>
public class GameModeStrategy
{
    static CardSuit[] cardSuits = { CardSuit.Spade, CardSuit.Diamond, CardSuit.Club, CardSuit.Heart };

    /// <summary>
    /// Matched to cardSuits by index: spades up to 3, diamonds up to 4, clubs up to 5, hearts up to
    /// 6 start in the foundations.
    /// </summary>
    static int[] foundationPresets = { 3, 4, 5, 6 };

    public const int FOUNDATION_COUNT = 4;

    public const int PILE_COUNT = 7;

    public static GameState GenerateQuickModeGameState(List<Card> cards)
    {
        GameState gameState = new GameState();
        gameState.gameMode = GameMode.Quick;

        gameState.cards = cards;

        gameState.actions = new Stack<CardAction>();

        gameState.tableauStacks = new List<Card>[PILE_COUNT];

        for(int i = 0;i < PILE_COUNT;i++)
        {
            gameState.tableauStacks[i] = new List<Card>();
        }

        //put card in tableau
        int index = 0;
        // Row i gives one card to each pile j >= i, so pile j ends with j + 1 cards and 7 + 6 +
        // ... + 1 = 28 cards are used.
        for(int i = 0;i < PILE_COUNT; i++)
        {
            for(int j = i; j < PILE_COUNT; j++)
            {
                Card card = cards[index];
                gameState.tableauStacks[j].Add(card);
                index++;
            }
        }

        gameState.stockCards = cards.GetRange(index, cards.Count - index);
        gameState.wasteCards = new List<Card>();

        gameState.foundationStacks = new Stack<Card>[FOUNDATION_COUNT];
        gameState.score = 0;
        gameState.time = 0;
        gameState.moves = 0;
        gameState.reuseStockTimes = 0;

        //put card in foundation
        for(int i = 0;i < FOUNDATION_COUNT ; i++)
        {
            //sort a list through value
            List<Card> foundationCards = new List<Card>();
            CardSuit suit = cardSuits[i];
            foreach(Card card in cards)
            {
                // This scans every card, dealt or in stock, so a qualifying card is found wherever
                // it was placed.
                if(card.suit == suit && card.value <= foundationPresets[i])
                {
                    card.revealed = true;
                    foundationCards.Add(card);
                }
            }
            // OrderBy sorts ascending and the Stack constructor pushes in that order, so the
            // highest card ends up on top; spades A, 2, 3 give Peek() = 3.
            gameState.foundationStacks[i] = new Stack<Card>(foundationCards.OrderBy(key => key.value));
        }

        //reveal
        for (int i = 0; i < PILE_COUNT ; i++)
        {
            List<Card> list = gameState.tableauStacks[i];
            // Walking backwards keeps RemoveAt from shifting cards the loop has not checked yet;
            // each card revealed at this point is taken out.
            for (int j = list.Count - 1; j >= 0; j--)
            {
                Card card = list[j];
                if (card.revealed)
                {
                    list.RemoveAt(j);
                }
            }

            if(list.Count > 0)
            {
                // Only the new top card is turned up, and a pile that lost every card stays empty.
                list[list.Count - 1].revealed = true;
            }
        }

        gameState.stockCards = gameState.stockCards.Where(card => !card.revealed).ToList();

        return gameState;
    }
}
