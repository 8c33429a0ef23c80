// Stand-in for SQL Server, part two: runs the T-SQL that the site sends. Each statement is parsed
// with ScriptDom and its text, with the T-SQL forms the project uses rewritten, runs on one
// in-memory SQLite connection; variables, IF/ELSE, procedures and result sets are kept here.
// Only what the project's SQL uses is supported; anything else fails with an error naming it.
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace SqlServerStub
{
    /// <summary>
    /// One result of a statement: a result set (Columns set) or a row count, with the TDS command it
    /// came from.
    /// </summary>
    public class StatementResult
    {
        public string[] Columns { get; set; }
        public List<object[]> Rows { get; set; }
        public ushort Command { get; set; }
        public long Count { get; set; }
        public bool Counted { get; set; }
    }

    public class SqlStubException : Exception
    {
        public SqlStubException(string message) : base(message)
        {
        }
    }

    public class SqlEngine
    {
        private const ushort SelectCommand = 0xC1, InsertCommand = 0xC3, DeleteCommand = 0xC4, UpdateCommand = 0xC5;

        /// <summary>
        /// SCOPE_IDENTITY maps to last_insert_rowid of the single shared connection. It reflects
        /// the latest insert made by any client, unlike SQL Server, where the value is limited to
        /// the current session and scope.
        /// </summary>
        private static readonly Dictionary<string, string> _functions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "ISNULL", "IFNULL" },
            { "SCOPE_IDENTITY", "last_insert_rowid" },
            { "JSON_VALUE", "json_extract" }
        };

        private readonly SqliteConnection _db = new SqliteConnection("Data Source=:memory:");
        private readonly Dictionary<string, CreateProcedureStatement> _procedures = new Dictionary<string, CreateProcedureStatement>(StringComparer.OrdinalIgnoreCase);
        private readonly object _lock = new object();

        private class Scope
        {
            public Dictionary<string, object> Variables = new Dictionary<string, object>();
            public Dictionary<string, DataTypeReference> Types = new Dictionary<string, DataTypeReference>();
            public List<StatementResult> Results = new List<StatementResult>();
            public bool NoCount;
            public bool Returned;
            public int ReturnStatus;
        }

        public SqlEngine(IEnumerable<string> scriptPaths)
        {
            _db.Open();
            _db.CreateFunction("GETUTCDATE", () => DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture));
            foreach (var path in scriptPaths.OrderBy(p => Path.GetFileName(p), StringComparer.Ordinal))
            {
                try
                {
                    Run(File.ReadAllText(path), new Scope());
                }
                catch (SqlStubException ex)
                {
                    throw new SqlStubException($"{Path.GetFileName(path)}: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Runs a batch, with the parameters sp_executesql passes bound as variables.
        /// </summary>
        public List<StatementResult> ExecuteBatch(string sql, IDictionary<string, object> parameters)
        {
            var scope = new Scope();
            foreach (var parameter in parameters)
            {
                // These parameters get a value but no declared type, so a SET or SELECT assignment
                // to one fails with "Must declare the scalar variable". SQL Server allows such an
                // assignment.
                scope.Variables[VariableName(parameter.Key)] = parameter.Value;
            }
            lock (_lock)
            {
                Run(sql, scope);
            }
            return scope.Results;
        }

        /// <summary>
        /// Runs a stored procedure, with its parameters matched by name as SQL Server matches them.
        /// </summary>
        public List<StatementResult> ExecuteProcedure(string name, IDictionary<string, object> parameters, out int returnStatus)
        {
            if (!_procedures.TryGetValue(name, out var procedure))
            {
                throw new SqlStubException($"Could not find stored procedure '{name}'.");
            }
            var scope = new Scope();
            var given = parameters.ToDictionary(p => VariableName(p.Key), p => p.Value);
            lock (_lock)
            {
                foreach (var parameter in procedure.Parameters)
                {
                    var variable = VariableName(parameter.VariableName.Value);
                    scope.Types[variable] = parameter.DataType;
                    if (given.Remove(variable, out var value))
                    {
                        scope.Variables[variable] = Coerce(value, parameter.DataType);
                    }
                    else if (parameter.Value != null)
                    {
                        scope.Variables[variable] = Coerce(Evaluate(parameter.Value, scope), parameter.DataType);
                    }
                    else
                    {
                        throw new SqlStubException($"Procedure or function '{name}' expects parameter '{variable}', which was not supplied.");
                    }
                }
                if (given.Count > 0)
                {
                    throw new SqlStubException($"{given.Keys.First()} is not a parameter for procedure {name}.");
                }
                Run(procedure.StatementList.Statements, scope);
            }
            returnStatus = scope.ReturnStatus;
            return scope.Results;
        }

        private void Run(string sql, Scope scope)
        {
            var parser = new TSql160Parser(true);
            var script = (TSqlScript)parser.Parse(new StringReader(sql), out IList<ParseError> errors);
            if (errors.Count > 0)
            {
                throw new SqlStubException(string.Join(" ", errors.Select(e => $"Line {e.Line}: {e.Message}")));
            }
            foreach (var batch in script.Batches)
            {
                Run(batch.Statements, scope);
            }
        }

        private void Run(IEnumerable<TSqlStatement> statements, Scope scope)
        {
            foreach (var statement in statements)
            {
                if (scope.Returned)
                {
                    return;
                }
                Run(statement, scope);
            }
        }

        private void Run(TSqlStatement statement, Scope scope)
        {
            switch (statement)
            {
                case CreateProcedureStatement procedure:
                    _procedures[procedure.ProcedureReference.Name.BaseIdentifier.Value] = procedure;
                    break;
                case CreateTableStatement table:
                    // IDENTITY seed and increment are ignored. The column always becomes an SQLite
                    // autoincrement primary key numbered from 1 upward, whatever seed and step SQL
                    // Server would use.
                    var columns = table.Definition.ColumnDefinitions.Select(c => c.IdentityOptions != null
                        ? $"{c.ColumnIdentifier.Value} INTEGER PRIMARY KEY AUTOINCREMENT"
                        : Render(c));
                    NonQuery($"CREATE TABLE {table.SchemaObjectName.BaseIdentifier.Value} ({string.Join(", ", columns)})", scope);
                    break;
                case DeclareVariableStatement declare:
                    foreach (var element in declare.Declarations)
                    {
                        var variable = VariableName(element.VariableName.Value);
                        scope.Types[variable] = element.DataType;
                        scope.Variables[variable] = element.Value == null ? null : Coerce(Evaluate(element.Value, scope), element.DataType);
                    }
                    break;
                case SetVariableStatement set when set.AssignmentKind == AssignmentKind.Equals:
                    Assign(set.Variable.Name, Evaluate(set.Expression, scope), scope);
                    break;
                case PredicateSetStatement predicateSet when predicateSet.Options == SetOptions.NoCount:
                    scope.NoCount = predicateSet.IsOn;
                    break;
                case IfStatement ifStatement:
                    if (Convert.ToInt64(Scalar($"SELECT CASE WHEN {Render(ifStatement.Predicate)} THEN 1 ELSE 0 END", scope)) == 1)
                    {
                        Run(ifStatement.ThenStatement, scope);
                    }
                    else if (ifStatement.ElseStatement != null)
                    {
                        Run(ifStatement.ElseStatement, scope);
                    }
                    break;
                case BeginEndBlockStatement block:
                    Run(block.StatementList.Statements, scope);
                    break;
                case ReturnStatement returnStatement:
                    scope.ReturnStatus = returnStatement.Expression == null ? 0 : Convert.ToInt32(Evaluate(returnStatement.Expression, scope));
                    scope.Returned = true;
                    break;
                case SelectStatement select:
                    Select(select, scope);
                    break;
                case InsertStatement insert:
                    Count(InsertCommand, NonQuery(Render(insert), scope), scope);
                    break;
                case UpdateStatement update:
                    var updateSpecification = update.UpdateSpecification;
                    NoFromClause(updateSpecification.FromClause);
                    var setClauses = string.Join(", ", updateSpecification.SetClauses.Select(c => Render(c)));
                    var updateTarget = Render(updateSpecification.Target);
                    Count(UpdateCommand, NonQuery($"UPDATE {updateTarget} SET {setClauses} {Where(updateTarget, updateSpecification.WhereClause, updateSpecification.TopRowFilter, scope)}", scope), scope);
                    break;
                case DeleteStatement delete:
                    var deleteSpecification = delete.DeleteSpecification;
                    NoFromClause(deleteSpecification.FromClause);
                    var deleteTarget = Render(deleteSpecification.Target);
                    Count(DeleteCommand, NonQuery($"DELETE FROM {deleteTarget} {Where(deleteTarget, deleteSpecification.WhereClause, deleteSpecification.TopRowFilter, scope)}", scope), scope);
                    break;
                default:
                    throw new SqlStubException($"{statement.GetType().Name} is not supported by the SQL Server stand-in.");
            }
        }

        private static void NoFromClause(FromClause from)
        {
            if (from != null)
            {
                throw new SqlStubException("UPDATE or DELETE with a FROM clause is not supported by the SQL Server stand-in.");
            }
        }

        /// <summary>
        /// The WHERE of an UPDATE or DELETE; with TOP(n), the first n rows that it matches.
        /// </summary>
        private string Where(string target, WhereClause where, TopRowFilter top, Scope scope)
        {
            var condition = where == null ? "" : Render(where);
            if (top == null)
            {
                return condition;
            }
            return $"WHERE rowid IN (SELECT rowid FROM {target} {condition} LIMIT {Convert.ToInt64(Evaluate(top.Expression, scope))})";
        }

        private void Select(SelectStatement select, Scope scope)
        {
            var query = select.QueryExpression as QuerySpecification;
            var assignments = query?.SelectElements.OfType<SelectSetVariable>().ToList() ?? new List<SelectSetVariable>();
            var limit = query?.TopRowFilter == null ? long.MaxValue : Convert.ToInt64(Evaluate(query.TopRowFilter.Expression, scope));
            if (assignments.Count > 0)
            {
                var substitutions = assignments.Select(a => ((TSqlFragment)a, Render(a.Expression))).ToArray();
                var rows = Query(Render(select, substitutions), scope, limit).Rows;
                if (rows.Count > 0)
                {
                    for (int i = 0; i < assignments.Count; i++)
                    {
                        Assign(assignments[i].Variable.Name, rows[rows.Count - 1][i], scope);
                    }
                }
                return;
            }
            var result = Query(Render(select), scope, limit);
            result.Command = SelectCommand;
            result.Count = result.Rows.Count;
            result.Counted = !scope.NoCount;
            scope.Results.Add(result);
        }

        private void Assign(string name, object value, Scope scope)
        {
            var variable = VariableName(name);
            if (!scope.Types.TryGetValue(variable, out var type))
            {
                throw new SqlStubException($"Must declare the scalar variable \"{name}\".");
            }
            scope.Variables[variable] = Coerce(value, type);
        }

        private void Count(ushort command, int count, Scope scope)
        {
            scope.Results.Add(new StatementResult { Command = command, Count = count, Counted = !scope.NoCount });
        }

        private object Evaluate(ScalarExpression expression, Scope scope)
        {
            return Scalar("SELECT " + Render(expression), scope);
        }

        private object Scalar(string sql, Scope scope)
        {
            var rows = Query(sql, scope, 1).Rows;
            return rows.Count == 0 ? null : rows[0][0];
        }

        private StatementResult Query(string sql, Scope scope, long limit)
        {
            using (var command = Command(sql, scope))
            using (var reader = command.ExecuteReader())
            {
                var result = new StatementResult
                {
                    Columns = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToArray(),
                    Rows = new List<object[]>()
                };
                while (result.Rows.Count < limit && reader.Read())
                {
                    var row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    result.Rows.Add(row.Select(v => v is DBNull ? null : v).ToArray());
                }
                return result;
            }
        }

        private int NonQuery(string sql, Scope scope)
        {
            using (var command = Command(sql, scope))
            {
                return command.ExecuteNonQuery();
            }
        }

        private SqliteCommand Command(string sql, Scope scope)
        {
            var command = _db.CreateCommand();
            command.CommandText = sql;
            foreach (var variable in scope.Variables)
            {
                var value = variable.Value switch
                {
                    decimal d => (double)d,
                    bool b => b ? 1L : 0L,
                    null => DBNull.Value,
                    _ => variable.Value
                };
                command.Parameters.AddWithValue(variable.Key, value);
            }
            return command;
        }

        private static string VariableName(string name)
        {
            return (name.StartsWith("@") ? name : "@" + name).ToLowerInvariant();
        }

        /// <summary>
        /// Converts a value to the kind SQLite keeps for the declared T-SQL type.
        /// </summary>
        private static object Coerce(object value, DataTypeReference type)
        {
            if (value == null || value is DBNull)
            {
                return null;
            }
            switch ((type as SqlDataTypeReference)?.SqlDataTypeOption)
            {
                case SqlDataTypeOption.Bit:
                    // A string other than "1" or "true" (any case) gives 0, so "2" clears the bit.
                    // SQL Server converts any nonzero numeric string to 1.
                    var isSet = value is string text ? text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase) : Convert.ToBoolean(value);
                    return isSet ? 1L : 0L;
                case SqlDataTypeOption.Int:
                case SqlDataTypeOption.BigInt:
                case SqlDataTypeOption.SmallInt:
                case SqlDataTypeOption.TinyInt:
                    // There is no range check: a value too large for int, smallint or tinyint is
                    // kept as a long, where SQL Server raises an arithmetic overflow error.
                    return Convert.ToInt64(value, CultureInfo.InvariantCulture);
                case SqlDataTypeOption.Decimal:
                case SqlDataTypeOption.Numeric:
                case SqlDataTypeOption.Money:
                case SqlDataTypeOption.Float:
                    // Decimal, numeric and money values become binary doubles and lose the exact
                    // decimal arithmetic SQL Server gives them.
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                case SqlDataTypeOption.NVarChar:
                case SqlDataTypeOption.VarChar:
                case SqlDataTypeOption.NChar:
                case SqlDataTypeOption.Char:
                    // The declared length is ignored, so a longer string is kept whole. SQL Server
                    // truncates a value assigned to a shorter variable.
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
                default:
                    return value;
            }
        }

        /// <summary>
        /// The fragment's text as SQLite takes it. A substitution replaces a part of the fragment
        /// with the text given for it.
        /// </summary>
        private string Render(TSqlFragment fragment, params (TSqlFragment Part, string Text)[] substitutions)
        {
            var tokens = fragment.ScriptTokenStream;
            var sql = new StringBuilder();
            for (int i = fragment.FirstTokenIndex; i <= fragment.LastTokenIndex; i++)
            {
                var substitution = substitutions.FirstOrDefault(s => s.Part.FirstTokenIndex == i);
                if (substitution.Part != null)
                {
                    sql.Append(substitution.Text);
                    i = substitution.Part.LastTokenIndex;
                    continue;
                }
                var token = tokens[i];
                int next = Next(tokens, i, 1), previous = Next(tokens, i, -1);
                switch (token.TokenType)
                {
                    case TSqlTokenType.Variable:
                        sql.Append(token.Text.ToLowerInvariant());
                        break;
                    case TSqlTokenType.UnicodeStringLiteral:
                        sql.Append(token.Text.Substring(1));
                        break;
                    // A TOP inside a subquery or an INSERT is dropped with nothing to cap its
                    // rows. Every match comes back where SQL Server would stop at n.
                    case TSqlTokenType.Top:
                        // TOP n and TOP(n) are dropped here; a top-level SELECT caps its rows itself.
                        i = tokens[next].TokenType == TSqlTokenType.LeftParenthesis ? Closing(tokens, next) : next;
                        break;
                    case TSqlTokenType.With when tokens[next].TokenType == TSqlTokenType.LeftParenthesis && tokens[Next(tokens, next, 1)].Text.Equals("NOLOCK", StringComparison.OrdinalIgnoreCase):
                        i = Closing(tokens, next);
                        break;
                    // The + becomes || only beside a string literal. Two string variables or
                    // columns joined by + are added numerically by SQLite, where SQL Server would
                    // concatenate them.
                    case TSqlTokenType.Plus when IsString(tokens, previous) || IsString(tokens, next):
                        sql.Append("||");
                        break;
                    case TSqlTokenType.Identifier when _functions.TryGetValue(token.Text, out var function):
                        sql.Append(function);
                        break;
                    case TSqlTokenType.Identifier when token.Text.Equals("MAX", StringComparison.OrdinalIgnoreCase) && tokens[previous].TokenType == TSqlTokenType.LeftParenthesis && tokens[next].TokenType == TSqlTokenType.RightParenthesis:
                        sql.Append("2147483647");
                        break;
                    default:
                        sql.Append(token.Text);
                        break;
                }
            }
            return sql.ToString();
        }

        private static bool IsString(IList<TSqlParserToken> tokens, int index)
        {
            var type = tokens[index].TokenType;
            return type == TSqlTokenType.AsciiStringLiteral || type == TSqlTokenType.UnicodeStringLiteral;
        }

        /// <summary>
        /// The index of the nearest token before (step -1) or after (step 1) that is not white
        /// space or a comment.
        /// </summary>
        private static int Next(IList<TSqlParserToken> tokens, int index, int step)
        {
            do
            {
                index += step;
            }
            while (index > 0 && index < tokens.Count - 1 && (tokens[index].TokenType == TSqlTokenType.WhiteSpace || tokens[index].TokenType == TSqlTokenType.SingleLineComment || tokens[index].TokenType == TSqlTokenType.MultilineComment));
            return Math.Clamp(index, 0, tokens.Count - 1);
        }

        private static int Closing(IList<TSqlParserToken> tokens, int open)
        {
            int depth = 0;
            for (int i = open; i < tokens.Count; i++)
            {
                depth += tokens[i].TokenType == TSqlTokenType.LeftParenthesis ? 1 : tokens[i].TokenType == TSqlTokenType.RightParenthesis ? -1 : 0;
                if (depth == 0)
                {
                    return i;
                }
            }
            return tokens.Count - 1;
        }
    }
}
