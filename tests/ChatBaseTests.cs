/*
 * Tests the chat base helpers: WordFilter masking, TimerTool millisecond conversions, and
 * MoveTouch swipe detection fed through Input.SetTouches.
 */
using System;
using System.Linq;
using ChatBase;
using UnityEngine;
using Xunit;

// The engine stand-in, WordFilter and MoveTouch keep static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ChatBaseTests
{
    [Fact]
    public void BadWordListMasksListedWordsOnly()
    {
        // A list holding only the separator yields no words, so text passes through unchanged.
        WordFilter.setWordsFilter("、");
        Assert.Equal("good", WordFilter.wordsfilter("good"));
        WordFilter.setWordsFilter("坏蛋、、spam、a+");

        Assert.True(WordFilter.hasblockwords("you 坏蛋!"));
        Assert.False(WordFilter.hasblockwords("good morning"));
        // The expected output shows a match also taking the space before the word and the '!'
        // after it, with the whole span replaced by a single ***.
        Assert.Equal("you***", WordFilter.wordsfilter("you 坏蛋!"));
        Assert.Equal("good morning", WordFilter.wordsfilter("good morning"));
        Assert.Equal(new[] { " spam" }, WordFilter.getblockwords("no spam").ToArray());
        // The + in a+ is matched literally, and the spaces on both sides are masked with it.
        Assert.Equal("c***b", WordFilter.wordsfilter("c a+ b"));
    }

    [Fact]
    public void KeywordFilterMasksKeywordTheTextHolds()
    {
        WordFilter.SetKeyWords(new[] { "fool", "1+1", "" });

        Assert.Equal("***=2", WordFilter.FilterFn("1+1=2"));
        Assert.Equal("you *** and you", WordFilter.FilterFn("you fool and you"));
    }

    [Fact]
    public void TimeConvertsMillisecondsToUtcAndChinaTime()
    {
        // One day plus one hour after the epoch gives 01:00 on the second day in UTC and 09:00 at
        // UTC+8.
        long millis = 86400000L + 3600000L;

        Assert.Equal(new DateTime(1970, 1, 2, 1, 0, 0), TimerTool.getDateTimeUTC(millis));
        Assert.Equal(new DateTime(1970, 1, 2, 9, 0, 0), TimerTool.getDateTime(millis));
        Assert.InRange(TimerTool.currentTimeMillis() - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), -1000, 1000);
    }

    [Fact]
    public void SwipeRightCallsDragOnceWhenTouchEnds()
    {
        int calls = 0;
        Vector3 direction = Vector3.zero;
        calvadorGame.CallFn<Vector3> drag = d => { calls++; direction = d; };

        Input.SetTouches(new Touch { position = new Vector2(10, 10), phase = TouchPhase.Began });
        MoveTouch.judueFinger(drag);
        Assert.True(MoveTouch.singleTouch());
        Assert.Equal(0, calls);

        // The finger moved 80 to the right against 10 vertically, so drag fires once, with
        // Vector3.right, and only on the Ended phase.
        Input.SetTouches(new Touch { position = new Vector2(90, 20), phase = TouchPhase.Ended });
        MoveTouch.judueFinger(drag);
        Assert.Equal(1, calls);
        Assert.Equal(Vector3.right, direction);

        Input.SetTouches(new Touch(), new Touch());
        Assert.True(MoveTouch.multipointTouch());
        Assert.False(MoveTouch.singleTouch());
    }
}
