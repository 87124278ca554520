using System;
using System.Collections;
using System.IO;

namespace GALDARA.MSTS.Tokens
{
	/// <summary>
	/// A token of a token file: Name ( items ), the items being values and tokens in any order.
	/// Subclasses stand for the tokens of a given place in a file.
	/// </summary>
	public class Token : Item
	{
		protected ArrayList items = new ArrayList();

		public Token(string name)
		{
			this.name = name;
		}

		public Item this[int index] {
			get { return (Item)items[index]; }
		}

		/// <summary>
		/// The first item of that name, matched without case, or null.
		/// </summary>
		public Item this[string name] {
			get {
				foreach ( Item item in items )
					if ( item.Name != null && String.Compare(item.Name, name, true) == 0 )
						return item;
				return null;
			}
		}

		public int IndexOf(Item item)
		{
			return items.IndexOf(item);
		}

		public void Insert(int index, Item item)
		{
			items.Insert(index, item);
		}

		/// <summary>
		/// Makes a new, empty token of the class that the name maps to below this token. It is
		/// not added to the items.
		/// </summary>
		public virtual Item LoadToken(string name)
		{
			if ( name.StartsWith("_") )
				return new CommentToken(name);
			return new Token(name);
		}

		/// <summary>
		/// The name of the value read at the given index, null where values have no names.
		/// </summary>
		protected virtual string ValueName(int index)
		{
			return null;
		}

		/// <summary>
		/// Reads the items after the opening parenthesis, up to the closing one.
		/// </summary>
		internal void Read(Lexer lexer)
		{
			while ( ReadItem(lexer, lexer.Next()) )
				;
		}

		/// <summary>
		/// Reads the item that starts with the lexeme. Returns false at a closing parenthesis.
		/// </summary>
		internal bool ReadItem(Lexer lexer, string lexeme)
		{
			if ( lexeme == ")" )
				return false;
			if ( lexeme == "(" )
				throw new FormatException("Unexpected '(' without a token name");
			if ( lexer.Peek() == "(" ) {
				lexer.Next();
				Item item = LoadToken(lexeme);
				if ( item is Token )
					((Token)item).Read(lexer);
				else
					((Value)item).Val = ReadText(lexer);
				items.Add(item);
			}
			else {
				// A quoted string may go on in further quoted parts joined by '+'
				string text = Lexer.Unquote(lexeme);
				while ( lexeme.StartsWith("\"") && lexer.Peek() == "+" ) {
					lexer.Next();
					lexeme = lexer.Next();
					text += Lexer.Unquote(lexeme);
				}
				items.Add( new Value(ValueName(items.Count), text) );
			}
			return true;
		}

		/// <summary>
		/// Reads everything up to the matching closing parenthesis as one text, so that a token
		/// commented out with '_' keeps its contents.
		/// </summary>
		private static string ReadText(Lexer lexer)
		{
			string text = null;
			int depth = 0;
			for ( string lexeme = lexer.Next(); depth > 0 || lexeme != ")"; lexeme = lexer.Next() ) {
				if ( lexeme == "(" )
					depth++;
				else if ( lexeme == ")" )
					depth--;
				text = (text == null ? "" : text + " ") + Lexer.Unquote(lexeme);
			}
			return (text == null ? "" : text);
		}

		/// <summary>
		/// Values before the first token stay on the opening line; then each item gets a line.
		/// </summary>
		internal override void Write(TextWriter writer, string indent)
		{
			writer.Write( indent + name + " (" );
			bool opening = true;
			foreach ( Item item in items ) {
				if ( opening && item.GetType() == typeof(Value) )
					item.Write( writer, " " );
				else {
					if ( opening )
						writer.WriteLine();
					opening = false;
					item.Write( writer, indent + "\t" );
					writer.WriteLine();
				}
			}
			writer.Write( opening ? " )" : indent + ")" );
		}
	}
}
