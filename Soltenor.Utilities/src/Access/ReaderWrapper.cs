/*
 * Adapts an OLE DB data reader to IReader by forwarding row advances and column reads; Dispose
 * closes the wrapped reader.
 */
using System.Data.OleDb;

namespace Soltenor.Utilities.Access
{
	class ReaderWrapper : IReader
	{
		private readonly OleDbDataReader _reader;

		public ReaderWrapper(OleDbDataReader reader)
		{
			_reader = reader;
		}

		public object GetValue(int index)
		{
			return _reader.GetValue(index);
		}

		public bool Read()
		{
			return _reader.Read();
		}

		public void Dispose()
		{
			_reader.Close();
		}
	}
}
