using System;
using System.Collections.Generic;
using ScriptDotNet;
using Xunit;

namespace ScriptDotNet.Tests
{
    public class ScriptTests
    {
        public class Host
        {
            public double Price { get; set; }
            public double Result { get; set; }
            public int Count { get; set; }
            public double Twice(double x) { return x * 2; }
        }

        public class Point
        {
            public double X;
            public Point(double x) { X = x; }
        }

        static object Run(string text, string name)
        {
            Script s = Script.Compile(text);
            s.Execute(null);
            return s.Lookup(name);
        }

        [Fact]
        public void ArithmeticKeepsPrecedenceAndParentheses()
        {
            Assert.Equal(2.0, Run("x = (1 + 2) * 3 - 8 / 2 - 2 * 2 + 1;", "x"));
        }

        [Fact]
        public void LoopsWithBreakAndContinue()
        {
            string text =
                "var s = 0, n;\n" +
                "for (i = 0; i < 10; i = i + 1) { if (i == 5) continue; if (i > 7) break; s = s + i; }\n" +
                "n = 0; while (true) { n = n + 1; if (n == 3) break; else continue; }\n" +
                "s = s * 10 + n;";
            Assert.Equal(233.0, Run(text, "s"));
        }

        [Fact]
        public void ReturnEndsTheScript()
        {
            Assert.Equal("a", Run("r = 'a'; if (!(r == 'a')) r = 'b'; else return; r = 'c';", "r"));
        }

        [Fact]
        public void HostObjectPropertyAndMethod()
        {
            Host h = new Host { Price = 4 };
            Script s = Script.Compile("h.Result = h.Price * 2 + h.Twice(3);");
            s.AddObject("h", h);
            s.Execute(null);
            Assert.Equal(14.0, h.Result);
            Assert.Equal(new List<string> { "Result", "Price" }, s.ObjectNames);
        }

        [Fact]
        public void IntPropertyIsNotUnequalToTheSameNumber()
        {
            Script s = Script.Compile("e = h.Count == 3; n = h.Count != 3;");
            s.AddObject("h", new Host { Count = 3 });
            s.Execute(null);
            Assert.Equal(true, s.Lookup("e"));
            Assert.Equal(false, s.Lookup("n"));
        }

        [Fact]
        public void FunctionDefinitionDoesNotRunItsBody()
        {
            Assert.Equal(1.0, Run("x = 1; function f() { x = 2; }", "x"));
        }

        [Fact]
        public void UnknownNameComesFromNeedValue()
        {
            object sender = new object();
            Script s = Script.Compile("y = Count * 2;");
            s.NeedValue += (o, e) => { if (e.Name == "Count" && e.ExecuteSender == sender) e.Value = 21.0; };
            s.Execute(sender);
            Assert.Equal(42.0, s.Lookup("y"));
        }

        [Fact]
        public void NewMakesAnAddedType()
        {
            Script s = Script.Compile("p = new Point(-2.5); x = p.X;");
            s.AddType("Point", typeof(Point));
            s.Execute(null);
            Assert.Equal(-2.5, s.Lookup("x"));
        }

        [Fact]
        public void NestedUnaryOperatorsApplyTwice()
        {
            Assert.Equal(3.0, Run("x = - -3;", "x"));
        }

        [Theory]
        [InlineData("x = (1 + 2;")]
        [InlineData("x = 1 # 2;")]
        [InlineData("while (true) { x = 1;")]
        [InlineData("1 = x;")]
        [InlineData("if (x) else y = 1;")]
        public void SyntaxErrorThrows(string text)
        {
            Exception ex = Assert.ThrowsAny<Exception>(() => Script.Compile(text));
            Assert.Contains("error", ex.Message);
        }

        [Fact]
        public void BreakOutsideALoopIsAnError()
        {
            Script s = Script.Compile("x = 1; break;");
            Assert.ThrowsAny<Exception>(() => s.Execute(null));
        }

        [Fact]
        public void NonBooleanConditionIsAnError()
        {
            Script s = Script.Compile("if (1) x = 1;");
            Exception ex = Assert.ThrowsAny<Exception>(() => s.Execute(null));
            Assert.Contains("Boolean", ex.Message);
        }
    }
}
