/*
 * Searches a solitaire layout for one suggested move and leaves all collections unchanged; the
 * caller applies the returned CardAction. Piles are lists with index 0 at the bottom. A CardIndex
 * takes a position within a place first and a pile or foundation second, with 0 as the second
 * value for stock and waste. GetMagicMoveAction and GetNextHintAction each try a fixed series of
 * searches and return the first hit, or null. All of them use CanAppendCard for tableau stacking
 * and MoveToFoundationIndex for foundations.
 */
using System.Collections.Generic;

public class PlayStrategy
{
    public PlayStrategy()
    {
    }

    /// <summary>
    /// Looks for any card that can go straight to a foundation. Face-down tableau cards come first,
    /// then stock, then waste, then face-up top cards of the piles. Each group is searched only
    /// when the groups before it found nothing.
    /// </summary>
    public static CardAction GetMagicMoveAction(List<Card>[] tableauStacks, List<Card> stockCards, List<Card> wasteCards, 
        Stack<Card>[] foundationStacks)
    {
        CardAction action = null;

        //1. contains revealed card and card index 
        //2. first check if card can move to foundation
        //3. choose the one with the smallest revealed card
        //4. second, choose the one with the card under revealed one to flip to avoid magic move and reveal result
        for (int i = 0; i < tableauStacks.Length; i++)
        {
            List<Card> tableauStack = tableauStacks[i];
            for (int j = 0; j < tableauStack.Count; j++)
            {
                Card card = tableauStack[j];
                // Each pile is read from the bottom until its first face-up card, so this pass
                // sees only hidden cards.
                if (card.revealed)
                    break;

                CardIndex index = MoveToFoundationIndex(foundationStacks, card);
                if (index != null)
                {
                    // Smallest target row wins, meaning the foundation holding fewest cards. The
                    // strict > keeps the earliest candidate on a tie. A card bound for row 2 is
                    // replaced by one bound for an empty foundation at row 0.
                    if (action == null || action.targetIndex.row > index.row)
                    {
                        action = new CardAction(CardPlaceType.Tableau, new CardIndex(j, i), CardPlaceType.Foundation, index, CardActionType.MagicMove);
                    }
                }
            }
        }

        if (action != null)
        {
            return action;
        }

        for (int i = 0; i < stockCards.Count; i++)
        {
            Card card = stockCards[i];
            CardIndex index = MoveToFoundationIndex(foundationStacks, card);
            if (index != null)
            {
                if (action == null || action.targetIndex.row > index.row)
                {
                    action = new CardAction(CardPlaceType.Stock, new CardIndex(i, 0), CardPlaceType.Foundation, index, CardActionType.MagicMove);
                }
            }
        }

        if (action != null)
        {
            return action;
        }

        // Unlike the passes above, waste returns its first match in list order with no row
        // comparison.
        for (int i = 0; i < wasteCards.Count; i++)
        {
            Card card = wasteCards[i];
            CardIndex index = MoveToFoundationIndex(foundationStacks, card);
            if (index != null)
            {
                return new CardAction(CardPlaceType.Waste, new CardIndex(i, 0), CardPlaceType.Foundation, index, CardActionType.MagicMove);
            }
        }

        {
            for (int i = 0; i < tableauStacks.Length; i++)
            {
                List<Card> tableauStack = tableauStacks[i];
                int topIndex = tableauStack.Count - 1;
                if (topIndex < 0)
                    continue;

                Card card = tableauStack[topIndex];
                CardIndex index = MoveToFoundationIndex(foundationStacks, card);
                CardActionType atcionType = CardActionType.MagicMove;
                // A face-down card under the top one makes the action MagicMoveAndReveal, so the
                // caller also turns that card over.
                if (tableauStack.Count >= 2 && !tableauStack[tableauStack.Count - 2].revealed)
                {
                    atcionType = CardActionType.MagicMoveAndReveal;
                }

                if (index != null)
                {
                    return new CardAction(CardPlaceType.Tableau, new CardIndex(topIndex, i), CardPlaceType.Foundation, index, atcionType);
                }
            }

        }
        return null;
    }

    /// <summary>
    /// Tries each search in priority order: uncover a hidden card directly, then set up an uncover,
    /// then clear a pile. After that it tries top card to foundation, waste to foundation or
    /// tableau, and last a same-suit swap found by GetMoveToFoundationIndirect.
    /// </summary>
    public static CardAction GetNextHintAction(List<Card>[] tableauStacks, List<Card> stockCards, List<Card> wasteCards,
        Stack<Card>[] foundationStacks)
    {
        //1.check the last revealed card in tableau stack, if can move to foundation, return the action
        CardAction action = GetUnvealHintAction(tableauStacks, foundationStacks);
        if (action != null)
            return action;

        //check if next unrevealed card's next one can be placed in tableau or foundation
        action = GetIndirectUnvealHintAction(tableauStacks, foundationStacks, wasteCards);
        if (action != null)
            return action;

        //2.check if can move to move king to empty tableau
        action = GetEmptyTableauHintAction(tableauStacks, foundationStacks);
        if (action != null)
            return action;

        //move tableau top card to foundation
        for (int i = 0; i < tableauStacks.Length; i++)
        {
            List<Card> tableauStack = tableauStacks[i];
            if (tableauStack.Count > 0)
            {
                Card card = tableauStack[tableauStack.Count - 1];
                CardActionType actionType = CardActionType.MoveCard;
                // Count > 1 is needed before reading the card under the top one; a hidden card
                // there makes the hint MoveAndReveal.
                if (tableauStack.Count > 1 && !tableauStack[tableauStack.Count - 2].revealed)
                {
                    actionType = CardActionType.MoveAndReveal;
                }
                CardIndex cardIndex = MoveToFoundationIndex(foundationStacks, card);
                if (cardIndex != null)
                {
                    return new CardAction(CardPlaceType.Tableau, new CardIndex(tableauStack.Count - 1, i), CardPlaceType.Foundation, cardIndex, actionType);
                }
            }
        }

        //move waste to foundation
        if (wasteCards.Count > 0)
        {
            Card wasteCard = wasteCards[wasteCards.Count - 1];
            CardIndex cardIndex = MoveToFoundationIndex(foundationStacks, wasteCard);
            if (cardIndex != null)
            {
                return new CardAction(CardPlaceType.Waste, new CardIndex(wasteCards.Count - 1, 0), CardPlaceType.Foundation, cardIndex, CardActionType.MoveCard);
            }

            // This runs only when waste has cards, so wasteCard is set. A null top stands for an
            // empty pile, which CanAppendCard accepts only for a king.
            for (int i = 0; i < tableauStacks.Length; i++)
            {
                List<Card> tableauStack = tableauStacks[i];
                Card topCard = null;
                if (tableauStack.Count > 0)
                {
                    topCard = tableauStack[tableauStack.Count - 1];
                }

                if (CanAppendCard(topCard, wasteCard))
                {
                    // The target row is the pile's current Count, the slot just above its top
                    // card.
                    return new CardAction(CardPlaceType.Waste, new CardIndex(wasteCards.Count - 1, 0), CardPlaceType.Tableau, new CardIndex(tableauStack.Count, i), CardActionType.MoveCard);
                }
            }
        }

        //move one card to another tableau
        action = GetMoveToFoundationIndirect(tableauStacks, foundationStacks);
        if (action != null)
            return action;

        return null;
    }

    /// <summary>
    /// c is the card being covered, or null for an empty pile, and a is the moving card. c must be
    /// face up, of the other colour and exactly one higher; a red 8 goes on a black 9 because 9 ==
    /// 8 + 1.
    /// </summary>
    public static bool CanAppendCard(Card c, Card a)
    {
        if (c == null)
        {
            //c is empty, a is king
            return a.IsKing();
        }

        return c.revealed && c.IsBlack() != a.IsBlack() && c.value == a.value + 1;
    }

    /// <summary>
    /// Returns the first foundation whose top is the same suit and one lower, or the first empty
    /// one for an ace. Its row is stack.Count, the slot the card would fill, for example 3 on a
    /// stack of A, 2, 3 receiving a 4. Returns null when no foundation fits.
    /// </summary>
    public static CardIndex MoveToFoundationIndex(Stack<Card>[] foundationStacks, Card card)
    {
        for (int i = 0; i < foundationStacks.Length; i++)
        {
            Stack<Card> stack = foundationStacks[i];
            bool match = false;
            if (stack.Count > 0)
            {
                Card fc = stack.Peek();
                match = fc.suit == card.suit && fc.value + 1 == card.value;
            }
            else
            {
                match = card.IsAce();
            }
            if (match)
            {
                return new CardIndex(stack.Count, i);
            }
        }
        return null;
    }

    /// <summary>
    /// Considers only piles with a hidden bottom card and finds the lowest face-up card. If that
    /// card is the only face-up one, a foundation move is tried. Otherwise, or when no foundation
    /// fits, the face-up run from it is offered to another pile. Both give MoveAndReveal because
    /// the card beneath would be uncovered.
    /// </summary>
    static CardAction GetUnvealHintAction(List<Card>[] tableauStacks, Stack<Card>[] foundationStacks)
    {
        for (int tableauIndex = 0; tableauIndex < tableauStacks.Length; tableauIndex++)
        {
            List<Card> tableauCards = tableauStacks[tableauIndex];

            if (tableauCards.Count > 0)
            {
                if (tableauCards[0].revealed)
                    continue;


                // If no card in the pile is face up the index stays 0, so the hidden bottom card
                // is the one tested.
                int firstRevealCardIndex = 0;
                for (int i = 0; i < tableauCards.Count; i++)
                {
                    if (tableauCards[i].revealed)
                    {
                        firstRevealCardIndex = i;
                        break;
                    }
                }

                Card card = tableauCards[firstRevealCardIndex];
                // A foundation takes one card, so this applies only when the lowest face-up card
                // is also the top.
                if (firstRevealCardIndex == tableauCards.Count - 1)
                {
                    for (int i = 0; i < foundationStacks.Length; i++)
                    {
                        Stack<Card> foundation = foundationStacks[i];
                        bool match = false;
                        if (foundation.Count > 0)
                        {
                            Card fc = foundation.Peek();
                            match = fc.suit == card.suit && fc.value + 1 == card.value;
                        }
                        else
                        {
                            match = card.IsAce();
                        }
                        if (match)
                        {
                            return new CardAction(CardPlaceType.Tableau, new CardIndex(tableauCards.Count - 1, tableauIndex),
                                CardPlaceType.Foundation, new CardIndex(foundation.Count, i), CardActionType.MoveAndReveal);
                        }
                    }


                }

                // Other piles only; an empty target, passed as null, takes only a king.
                for (int i = 0; i < tableauStacks.Length; i++)
                {
                    if (i == tableauIndex)
                        continue;

                    List<Card> targetCards = tableauStacks[i];
                    Card top = null;

                    if (targetCards.Count > 0)
                    {
                        top = targetCards[targetCards.Count - 1];
                    }

                    if (CanAppendCard(top, card))
                    {
                        // The source row is the lowest face-up card, so the hint moves the whole
                        // face-up run above it.
                        return new CardAction(CardPlaceType.Tableau, new CardIndex(firstRevealCardIndex, tableauIndex),
                                CardPlaceType.Tableau, new CardIndex(targetCards.Count, i), CardActionType.MoveAndReveal);
                    }
                }
            }
        }

        return null;
    }


    /// <summary>
    /// For piles with a hidden bottom, looks one step ahead for a move that lets the lowest face-up
    /// card leave later. It checks three cases. First, the waste top could take that card and can
    /// itself go onto another pile. Second, a foundation top could take it and can come down onto
    /// another pile. Third, it could go to a foundation once the card above it moves onto another
    /// pile. The hint is the preparing move.
    /// </summary>
    static CardAction GetIndirectUnvealHintAction(List<Card>[] tableauStacks, Stack<Card>[] foundationStacks, List<Card> wasteCards)
    {
        for (int tableauIndex = 0; tableauIndex < tableauStacks.Length; tableauIndex++)
        {
            List<Card> tableauCards = tableauStacks[tableauIndex];

            if (tableauCards.Count == 0)
            {
               continue;
            }

            if (tableauCards[0].revealed)
            {
                continue;
            }

            //1.firstRevealCardIndex >= 1
            //2. card is unrevealed, firstRevealCardIndex = 0

            //find first revealed card index
            int firstRevealCardIndex = 0;
            for (int i = 0; i < tableauCards.Count; i++)
            {
                if (tableauCards[i].revealed)
                {
                    firstRevealCardIndex = i;

                    break;
                }
            }

            Card underTableauCard = tableauCards[firstRevealCardIndex];

            //waste ->                    tableau(unreveal)
            //foundation x ->             tableau(unreveal)
            //unreveal -> unreveal next ->        x
            //unreveal -> unreveal next ->        foundation
            //tableau -> unreveal next -> waste
            //tableau -> unreveal next -> foundation

            //waste -> tableau(unreveal)
            if (wasteCards.Count > 0)
            {
                Card wasteCard = wasteCards[wasteCards.Count - 1];

                // The waste card is the covered card here: it must be face up, of the other colour
                // and one higher than the lowest face-up card.
                if (CanAppendCard(wasteCard, underTableauCard))
                {
                    for (int i = 0; i < tableauStacks.Length; i++)
                    {
                        if (i == tableauIndex)
                            continue;

                        List<Card> targetCards = tableauStacks[i];
                        Card top = null;

                        if (targetCards.Count > 0)
                        {
                            top = targetCards[targetCards.Count - 1];
                        }

                        if (CanAppendCard(top, wasteCard))
                        {
                            return new CardAction(CardPlaceType.Waste, new CardIndex(wasteCards.Count - 1, 0),
                                    CardPlaceType.Tableau, new CardIndex(targetCards.Count, i), CardActionType.MoveCard);
                        }
                    }
                }
            }

            //foundation x -> tableau(unreveal)
            for (int i = 0; i < foundationStacks.Length; i++)
            {
                Stack<Card> foundation = foundationStacks[i];
                // Peek runs only after the Count check has passed, so an empty foundation is never
                // read.
                if (foundation.Count > 0 && CanAppendCard(foundation.Peek(), underTableauCard))
                {
                    Card topFoundationCard = foundation.Peek();

                    for (int j = 0; j < tableauStacks.Length; j++)
                    {
                        if (j == tableauIndex)
                            continue;

                        List<Card> targetCards = tableauStacks[j];
                        Card top = null;

                        if (targetCards.Count > 0)
                        {
                            top = targetCards[targetCards.Count - 1];
                        }

                        if (CanAppendCard(top, topFoundationCard))
                        {
                            return new CardAction(CardPlaceType.Foundation, new CardIndex(foundation.Count - 1, i),
                                    CardPlaceType.Tableau, new CardIndex(targetCards.Count, j), CardActionType.MoveCard);
                        }
                    }
                }
            }


            //unreveal -> unreveal next ->        x
            //unreveal -> unreveal next ->        foundation
            if (firstRevealCardIndex + 1 < tableauCards.Count)
            {
                Card unrevealNext = tableauCards[firstRevealCardIndex + 1];
                CardIndex cardIndex = MoveToFoundationIndex(foundationStacks, underTableauCard);
                if (cardIndex != null)
                {
                    for (int i = 0; i < tableauStacks.Length; i++)
                    {
                        if (i == tableauIndex)
                            continue;

                        List<Card> targetCards = tableauStacks[i];
                        if (targetCards.Count > 0)
                        {
                            Card top = targetCards[targetCards.Count - 1];

                            if (CanAppendCard(top, unrevealNext))
                            {
                                // MoveCard rather than MoveAndReveal, because the lowest face-up
                                // card still covers the hidden ones.
                                return new CardAction(CardPlaceType.Tableau, new CardIndex(firstRevealCardIndex + 1, tableauIndex),
                                     CardPlaceType.Tableau, new CardIndex(targetCards.Count, i), CardActionType.MoveCard);
                            }
                        }
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Considers piles whose bottom card is face up. A lone card that a foundation accepts is sent
    /// there, leaving an empty pile. Otherwise the whole pile, from row 0, is offered to another
    /// pile.
    /// </summary>
    static CardAction GetEmptyTableauHintAction(List<Card>[] tableauStacks, Stack<Card>[] foundationStacks)
    {
        for (int tableauIndex = 0; tableauIndex < tableauStacks.Length; tableauIndex++)
        {
            List<Card> tableauCards = tableauStacks[tableauIndex];

            if (tableauCards.Count > 0)
            {
                Card firstCard = tableauCards[0];
                //only check with reveal card
                if (!firstCard.revealed)
                    continue;

                //only one card in the queue, we move it out of this stack to make an empty
                if (tableauCards.Count == 1)
                {
                    for (int i = 0; i < foundationStacks.Length; i++)
                    {
                        Stack<Card> foundation = foundationStacks[i];
                        bool match = false;
                        if (foundation.Count > 0)
                        {
                            Card fc = foundation.Peek();
                            match = fc.suit == firstCard.suit && fc.value + 1 == firstCard.value;
                        }
                        else
                        {
                            match = firstCard.IsAce();
                        }
                        if (match)
                        {
                            return new CardAction(CardPlaceType.Tableau, new CardIndex(tableauCards.Count - 1, tableauIndex),
                                CardPlaceType.Foundation, new CardIndex(foundation.Count, i), CardActionType.MoveCard);
                        }
                    }
                }

                //put it into other cards
                for (int i = 0; i < tableauStacks.Length; i++)
                {
                    if (i == tableauIndex)
                        continue;


                    List<Card> targetCards = tableauStacks[i];
                    Card top = null;

                    // Empty targets are skipped, so a pile is never moved just to fill another
                    // empty pile.
                    if (targetCards.Count > 0)
                    {
                        top = targetCards[targetCards.Count - 1];

                        if (CanAppendCard(top, firstCard))
                        {
                            return new CardAction(CardPlaceType.Tableau, new CardIndex(0, tableauIndex),
                                CardPlaceType.Tableau, new CardIndex(targetCards.Count, i), CardActionType.MoveCard);
                        }
                    }
                }

            }
        }

        return null;
    }

    // out 3 of heart
    // in 4 of diamond
    // unreveal 2 of diamond, 1 of hearts, 1 of spdaes
    static CardAction GetMoveToFoundationIndirect(List<Card>[] tableauStacks, Stack<Card>[] foundationStacks)
    {
        for (int foundationIndex = 0; foundationIndex < foundationStacks.Length; foundationIndex++)
        {
            Stack<Card> foundationCards = foundationStacks[foundationIndex];
            if (foundationCards.Count == 0)
                continue;

            Card foundationTopCard = foundationCards.Peek();

            int tiedValue = foundationTopCard.value + 1;

            CardIndex diffStackIndex = null;
            CardIndex sameStackIndex = null;

            for (int tableauIndex = 0; tableauIndex < tableauStacks.Length; tableauIndex++)
            {
                List<Card> tableauCards = tableauStacks[tableauIndex];
                for (int i = tableauCards.Count - 1; i >= 0; i--)
                {
                    Card tableauCard = tableauCards[i];

                    // Stops at the first hidden card, so only the face-up run of each pile is
                    // read.
                    if (!tableauCard.revealed)
                        break;

                    if (tableauCard.value == tiedValue)
                    {
                        if (tableauCard.IsBlack() == foundationTopCard.IsBlack())
                        {
                            if (tableauCard.suit == foundationTopCard.suit)
                            {
                                if (i < tableauCards.Count - 1)
                                {
                                    diffStackIndex = new CardIndex(i + 1, tableauIndex);
                                }
                            }
                            else
                            {
                                if (i == tableauCards.Count - 1)
                                {
                                    sameStackIndex = new CardIndex(i + 1, tableauIndex);
                                }
                            }
                        }
                        // Only the topmost card with the tied value in a pile is judged, whichever
                        // case it matches.
                        break;
                    }
                }

                if (diffStackIndex != null && sameStackIndex != null)
                {
                    break;
                }
            }

            // A hint is given only when both a run to move and a place to receive it were found
            // for the same foundation.
            if (diffStackIndex != null && sameStackIndex != null)
            {
                return new CardAction(CardPlaceType.Tableau, diffStackIndex, CardPlaceType.Tableau, sameStackIndex, CardActionType.MoveCard);
            }
        }

        return null;
    }


}
