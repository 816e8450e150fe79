/*
 * Tests the whiteboard recorder from the teacher assembly, reached through the teacher alias,
 * which queues strokes, turns them into text for sending and parses received text. Strokes made by
 * Stroke go into a PaintRecorder. GenerateSendStr turns up to 500 items not yet sent into text,
 * while Values keeps every item. DealRecivedData on the receiving recorder parses that text into a
 * queue, with each batch keyed by sender id. One test carries the text between two joined RTS
 * sessions; the others hand it straight to Parse. EnterAsyncCycle and ExitAsyncCycle bracket a
 * sync answer, and strokes added in between are held back from normal sends until it ends.
 */
extern alias teacher;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using MiroVan.CommonHelper;
using teacher::MiroVan.Teacher.Views.NimLiveRoom.Whiteborard;
using NIM;
using NIM.NIMRts;
using Xunit;

namespace MiroVan.Tests
{
    /// <summary>
    /// The whiteboard's data side (PaintRecorder and the paint objects, MiroVan.Teacher): PaintCommand and the
    /// Draw* classes hold Canvas/Shape types that Mono cannot load, so the strokes here are the objects those
    /// classes record, and the drawing is followed through the code.
    /// </summary>
    public class WhiteboardTests
    {
        /// <summary>
        /// Each test instance calls the host start, but only the first call does any work.
        /// </summary>
        public WhiteboardTests() => TestHost.Start();

        /// <summary>
        /// Points lie on y = 1 - x, so x 0.2 gives y 0.8. Strokes differ only by tool, operation, x
        /// and the optional JSON, while colour and thickness are fixed.
        /// </summary>
        private static SharpPaintObject Stroke(ScreenBurshType tool, OperatorType op, float x, string json = null) =>
            new SharpPaintObject { ToolType = tool, OperatorType = op, XPoint = x, YPoint = 1 - x, BrushCorlor = "#FFFF0000", BrushThickness = 5, JsonExtension = json };

        /// <summary>
        /// Single fails the test unless DealRecivedData queued exactly one batch.
        /// </summary>
        private static List<PaintObject> Parse(PaintRecorder recorder, string data)
        {
            var queue = new ConcurrentQueue<Dictionary<string, List<PaintObject>>>();
            recorder.DealRecivedData("t1", data, queue, 100);
            return queue.Single()["t1"];
        }

        [Fact]
        public async Task StrokesTheTeacherSendsReachTheStudentAsTheToolsTheRedrawDispatches()
        {
            // Both accounts log in on the same client one after the other and join the same
            // conference, so sessions holds the teacher's session first and the student's second.
            ClientAPI.Init("key");
            var sessions = new List<string>();
            foreach (var account in new[] { "t1", "s1" })
            {
                ClientAPI.Login("key", account, "token", null);
                var joined = new TaskCompletionSource<string>();
                // The session id arrives through the join callback, so each join is awaited before
                // the next log-in.
                RtsAPI.JoinConference("10001", null, (code, sessionId, json, user) => joined.SetResult(sessionId));
                sessions.Add(await joined.Task);
            }
            var student = new PaintRecorder();
            var received = new TaskCompletionSource<List<PaintObject>>();
            // NimTestViewModel.WhiteboardReciveDataCallBack hands uid and text to PaintCommand.OnRecivedData.
            RtsAPI.SetReceiveDataCallback((sessionId, channel, uid, data, size) =>
            {
                var queue = new ConcurrentQueue<Dictionary<string, List<PaintObject>>>();
                // The data pointer holds size bytes of ANSI text, which are read back into a
                // string for the student's recorder.
                student.DealRecivedData(uid, Marshal.PtrToStringAnsi(data, size), queue, 100);
                // SetResult, not TrySetResult, throws on a second delivery, so the whole text is
                // expected in a single callback.
                received.SetResult(queue.Single()[uid]);
            });

            // Ten items in all: three line phases, a rectangle start, an ellipse end, an arrow
            // move, a text box, a pointer, a page flip and a file move.
            var teacher = new PaintRecorder();
            teacher.Add(new List<PaintObject>
            {
                Stroke(ScreenBurshType.Line, OperatorType.DrawStart, 0.1f), Stroke(ScreenBurshType.Line, OperatorType.DrawMove, 0.2f), Stroke(ScreenBurshType.Line, OperatorType.DrawEnd, 0.3f),
                Stroke(ScreenBurshType.DrawRectangle, OperatorType.DrawStart, 0.1f), Stroke(ScreenBurshType.Ellipse, OperatorType.DrawEnd, 0.2f), Stroke(ScreenBurshType.ArrowLine, OperatorType.DrawMove, 0.5f),
                Stroke(ScreenBurshType.TextArea, OperatorType.Create, 0.4f, "{\"id\":\"b7\",\"Content\":\"光合作用\"}"),
                Stroke(ScreenBurshType.Pointer, OperatorType.Pointer, 0.6f),
                new FilePaintObject { OperatorType = OperatorType.Flip, FileId = "doc1", CurrentPage = 2, TotalPage = 5 },
                new FilePaintObject { OperatorType = OperatorType.DrawMove, XPoint = 0.5f, YPoint = 0.25f }
            });
            // NimTestViewModel.SendWhitboardData: an ANSI copy of GetSendData's text, sent on the whiteboard session.
            var text = teacher.GenerateSendStr();
            // The text goes out on the teacher's session over the TCP channel.
            RtsAPI.SendData(sessions[0], NIMRtsChannelType.kNIMRtsChannelTypeTcp, Marshal.StringToHGlobalAnsi(text), text.Length);

            // Waits at most five seconds for the receive callback.
            Assert.True(received.Task.Wait(5000));
            var strokes = received.Task.Result;
            // The sessions are hung up before the remaining asserts run.
            sessions.ForEach(s => RtsAPI.Hangup(s, null));
            // Each received item must serialize exactly like the teacher's. Since teacher.Values
            // still holds every item, including the pointer end mark the recorder added, both
            // lists have eleven items.
            Assert.Equal(teacher.Values.Select(s => s.GetGenerateString()), strokes.Select(s => s.GetGenerateString()));
            // PaintCommand.ReDraw's cases; the pointer's end mark, put before the file's first item, is a pointer too.
            Assert.Equal(new[] { ScreenBurshType.Line, ScreenBurshType.Rectangle, ScreenBurshType.Ellipse, ScreenBurshType.ArrowLine, ScreenBurshType.Zimu, ScreenBurshType.Pointer, ScreenBurshType.Image },
                strokes.Select(s => s.ToolType).Distinct().ToArray());
            // The distinct tool types show DrawRectangle coming out as Rectangle, TextArea as Zimu
            // and both file items as Image. Traced by index: the lines are 0 to 2, the rectangle
            // 3, the ellipse 4, the arrow 5, the text 6 and the pointer 7, so the end mark is 8
            // and the flip 9.
            Assert.Equal(OperatorType.PointerEnd, strokes[8].OperatorType);
            // Everything went out in the one batch, so a second call has nothing left and returns
            // the empty string.
            Assert.Equal("", teacher.GenerateSendStr());
        }

        [Fact]
        public void ClearEmptiesTheTeachersBoardAndTheStudentsThatReceivesIt()
        {
            var teacher = new PaintRecorder();
            var student = new PaintRecorder();
            teacher.Add(new List<PaintObject> { Stroke(ScreenBurshType.Line, OperatorType.DrawStart, 0.1f), Stroke(ScreenBurshType.Line, OperatorType.DrawEnd, 0.2f) });
            // PaintCommand.DealRecivedData keeps the strokes the student receives.
            student.Values.AddRange(Parse(student, teacher.GenerateSendStr()));
            // LiveToolKit's ClearButton raises Clear: VirtualRoom calls PaintCommand.Clear, then sends GetClearData's object.
            teacher.Clear();
            // The student receives a lone Clear item.
            var received = Parse(student, new SharpPaintObject { ToolType = ScreenBurshType.Clear }.GetGenerateString()).Single();
            // PaintCommand.ReadDataFromQueueToDeal clears the student's board on a Clear item.
            Assert.Equal(ScreenBurshType.Clear, received.ToolType);
            student.Clear();
            // Both recorders end empty: the teacher's two strokes and the student's two received
            // copies are gone.
            Assert.Equal(new[] { 0, 0 }, new[] { teacher.Count, student.Count });

            // A clear during a sync answer also drops the strokes held back till it ends.
            teacher.EnterAsyncCycle();
            // This stroke is added inside the cycle, so it is held back. Clear drops it as well,
            // and ExitAsyncCycle has nothing left to release.
            teacher.Add(Stroke(ScreenBurshType.Line, OperatorType.DrawStart, 0.3f));
            teacher.Clear();
            teacher.ExitAsyncCycle();
            Assert.Equal(0, teacher.Count);
        }

        [Fact]
        public void ASyncAnswerSendsTheBoardBetweenMarksForTheAskersAndHoldsNewStrokesTillItEnds()
        {
            var teacher = new PaintRecorder();
            var student = new PaintRecorder();
            teacher.Add(new List<PaintObject> { Stroke(ScreenBurshType.Line, OperatorType.DrawStart, 0.1f), Stroke(ScreenBurshType.Line, OperatorType.DrawEnd, 0.2f) });
            // Marks the two strokes as sent, so later normal sends skip them.
            teacher.GenerateSendStr();
            teacher.EnterAsyncCycle();
            bool end;
            // In a cycle, the first call yields only the start mark, addressed to the askers' ids
            // exactly as given.
            var start = (SharpPaintObject)Parse(student, teacher.GenerateAsyncSendStr("s1,t1", out end)).Single();
            Assert.Equal(ScreenBurshType.StartAsyncUserData, start.ToolType);
            Assert.Equal("s1,t1", start.ToUserId);

            teacher.Add(Stroke(ScreenBurshType.Ellipse, OperatorType.DrawStart, 0.7f));
            // The second call yields the whole board, including the ellipse added during the
            // cycle, with every item flagged as sync data.
            var board = Parse(student, teacher.GenerateAsyncSendStr("s1,t1", out end)).Cast<SharpPaintObject>().ToList();
            Assert.Equal(teacher.Values.Select(s => s.GetGenerateString()), board.Select(s => s.GetGenerateString()));
            Assert.All(board, s => Assert.True(s.IsAsycData));
            // While the cycle is open, the held-back ellipse is not sent normally.
            Assert.Equal("", teacher.GenerateSendStr());

            // The third call yields the completion mark and sets end, which tells the caller the
            // answer is over.
            Assert.Equal(ScreenBurshType.AsyncMyDataCompleted, Parse(student, teacher.GenerateAsyncSendStr("s1,t1", out end)).Single().ToolType);
            Assert.True(end);
            teacher.ExitAsyncCycle();
            // Once the cycle ends, the next normal send carries the held-back ellipse and nothing
            // else.
            Assert.Equal(ScreenBurshType.Ellipse, Parse(student, teacher.GenerateSendStr()).Single().ToolType);
        }

        [Fact]
        public void SendsGoFiveHundredAtATimeAndUndoTakesBackTheLastStrokeOrText()
        {
            var recorder = new PaintRecorder();
            recorder.Add(Enumerable.Range(0, 501).Select(i => (PaintObject)Stroke(ScreenBurshType.Line, i == 0 ? OperatorType.DrawStart : OperatorType.DrawMove, 0.5f)).ToList());
            // With 501 items, the first send carries 500 and the second carries the one left over.
            Assert.Equal(500, Parse(recorder, recorder.GenerateSendStr()).Count);
            Assert.Single(Parse(recorder, recorder.GenerateSendStr()));

            recorder.Clear();
            recorder.Add(new List<PaintObject>
            {
                Stroke(ScreenBurshType.Line, OperatorType.DrawStart, 0.1f), Stroke(ScreenBurshType.Line, OperatorType.DrawEnd, 0.2f),
                Stroke(ScreenBurshType.TextArea, OperatorType.Create, 0.3f, "{\"id\":\"c1\",\"Content\":\"\"}"),
                Stroke(ScreenBurshType.TextArea, OperatorType.ContentChanged, 0.3f, "{\"id\":\"c1\",\"Content\":\"x\"}")
            });
            // The last action is the text box, so Undo removes both its Create and its
            // ContentChanged items and leaves the two line items.
            recorder.Undo();
            Assert.Equal(new[] { ScreenBurshType.Line, ScreenBurshType.Line }, recorder.Values.Select(s => s.ToolType).ToArray());
            // The second Undo takes back the whole line stroke, start and end together, which
            // empties the recorder.
            recorder.Undo();
            Assert.Equal(0, recorder.Count);
        }
    }
}
