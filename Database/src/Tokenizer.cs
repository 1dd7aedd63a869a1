using System;
using System.Text;

namespace Calculation.Database
{
	/// <summary>
	/// Lexer of the text queries read by QueryParser. Token holds the current token, "" once the
	/// text is used up. Words, numbers, quoted strings, the operators = <> < <= > >= and the single
	/// characters * . , ( ) ? are tokens.
	/// </summary>
	internal class Tokenizer
	{
		private readonly string text;
		private int position;
		private string token = "";

		public Tokenizer(string text)
		{
			this.text = text ?? "";
			GetToken();
		}

		public string Token
		{
			get { return token; }
		}

		public void GetToken()
		{
			while (position < text.Length && char.IsWhiteSpace(text[position]))
				position++;
			if (position >= text.Length)
			{
				token = "";
				return;
			}
			char c = text[position];
			int start = position;
			if (char.IsLetterOrDigit(c) || c == '_' || c == '-' && position + 1 < text.Length && char.IsDigit(text[position + 1]))
			{
				position++;
				while (position < text.Length && (char.IsLetterOrDigit(text[position]) || text[position] == '_'))
					position++;
				token = text.Substring(start, position - start);
				return;
			}
			if (c == '\'' || c == '"')
			{
				// A quoted value; a doubled quote stands for the quote itself.
				StringBuilder sb = new StringBuilder();
				position++;
				while (position < text.Length)
				{
					if (text[position] == c)
					{
						if (position + 1 < text.Length && text[position + 1] == c)
						{
							sb.Append(c);
							position += 2;
							continue;
						}
						break;
					}
					sb.Append(text[position]);
					position++;
				}
				if (position >= text.Length)
					throw new QuerySyntaxException("Syntax Error: unterminated string");
				position++;
				token = sb.ToString();
				return;
			}
			if ((c == '<' || c == '>') && position + 1 < text.Length && (text[position + 1] == '=' || c == '<' && text[position + 1] == '>'))
			{
				position += 2;
				token = text.Substring(start, 2);
				return;
			}
			position++;
			token = c.ToString();
		}

		public void Match(string expected)
		{
			if (token != expected)
				throw new QuerySyntaxException(string.Format("Syntax Error: Expected \"{0}\", found \"{1}\"", expected, token));
			GetToken();
		}
	}
}
