/*
 * Compiles the decoded stream of a PDF PostScript calculator function into one flat list of
 * DataItem entries: numbers, operators stored as indices into operatorNames, and jump targets
 * stored as indices into the same list. The constructor runs ParseOperations, which creates a
 * Tokenizer and one shared token buffer and hands both to the recursive ParseProcedure. Every
 * brace-enclosed block is emitted inline and ends with a return operator. Before each block, four
 * slots are reserved and later filled from the if or ifelse keyword that follows. Nested blocks
 * recurse with their own local slot indices, so inner conditionals do not disturb outer ones.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;


namespace Mivoza.Pdf.PdfFunctions
{
    /// <summary>
    ///     Represents the PDF PostScript function.
    /// </summary>
    public class PdfPostScriptFunction : PdfFunction
    {
        /// <summary>
        /// The compiled program. It stays null until ParseOperations runs, which uses null as its
        /// not-yet-parsed marker.
        /// </summary>
        private List<DataItem> operations;

        internal PdfPostScriptFunction(PdfCosDictionary dictionary) : base(dictionary)
        {
            // Parsing happens at construction, and the dictionary is read as a PdfCosStream there.
            ParseOperations();
        }

        /// <summary>
        ///     Contains names of all valid PostScript operators.
        /// </summary>
        private static readonly string[] operatorNames = new string[]
        {"abs", "add", "and", "atan", "bitshift", "ceiling", "copy", "cos", "cvi", "cvr", "div", "dup", "eq", "exch",
         "exp", "false", "floor", "ge", "gt", "idiv", "index", "le", "ln", "log", "lt", "mod", "mul", "ne", "neg", "not",
         "or", "pop", "roll", "round", "sin", "sqrt", "sub", "true", "truncate", "xor", "if", "ifelse", "return"};

        /// <summary>
        ///     Parses and stores data from source into array of operations.
        /// </summary>
        internal void ParseOperations()
        {
            // This guard makes repeated calls do nothing once the list exists, even if the earlier
            // parse stopped early.
            if (operations == null)
            {
                operations = new List<DataItem>();
                // One 64-byte buffer is shared by every token read, including reads in nested
                // calls, so each token's bytes must be consumed before the next ReadToken.
                byte[] buffer = new byte[64];
                Tokenizer reader = new Tokenizer((CosDictionary as PdfCosStream).DecodedStream);
                ParseProcedure(reader, buffer);
            }
        }

        /// <summary>
        ///     Parses data from stream and fills the operations list with parsed data.
        /// </summary>
        /// <param name="reader">Reader that holds source stream.</param>
        /// <param name="buffer">Buffer that receives the token data.</param>
        /// <returns>True if the data was parsed successfully.</returns>
        private bool ParseProcedure(Tokenizer reader, byte[] buffer)
        {
            bool success = true;
            int length = 0;
            TokenType token = TokenType.Null;
            DataItem item = null;

            // remember last if and ifelse operations
            int ifIndex = -1;
            // These mark where each branch body starts. secondBlockIndex is reset for each
            // conditional and stays -1 when only one block precedes the keyword.
            int firstBlockIndex = -1;
            int secondBlockIndex = -1;

            // Any failure clears success and ends the loop; only a closing brace leaves this level
            // returning true.
            while (success)
            {
                length = reader.ReadToken(buffer, out token);
                // A negative length is the tokenizer's error signal.
                if (length < 0)
                {
                    // error occured
                    success = false;
                    break;
                }

                switch (token)
                {
                    // Reaching end of input stops the loop with a false result.
                    case TokenType.EndOfFile:
                        success = false;
                        break;

                    case TokenType.Integer:
                    case TokenType.Real:
                        // Integers and reals both become Number items holding a double.
                        double number = StringHelper.ParseNumber(buffer, 0, length);
                        item = new DataItem(DataItemType.Number, number);
                        this.operations.Add(item);
                        break;

                    // An opening brace starts a conditional. Four placeholder slots are reserved
                    // here and filled once the keyword after the block or blocks is known.
                    case TokenType.ProcedureStart:
                        // if operator
                        ifIndex = this.operations.Count;
                        // The slot layout is: slot 0 gets the operator, slot 1 the second-block
                        // target, slot 2 the first-block target, and slot 3 the index just past
                        // the blocks.
                        secondBlockIndex = -1;
                        this.operations.Add(new DataItem());
                        this.operations.Add(new DataItem());
                        this.operations.Add(new DataItem());
                        this.operations.Add(new DataItem());

                        // first block
                        firstBlockIndex = this.operations.Count;
                        // The recursive call appends the block's items directly after the reserved
                        // slots and returns when it reaches the matching closing brace.
                        success = ParseProcedure(reader, buffer);

                        if (success)
                        {
                            length = reader.ReadToken(buffer, out token);

                            if (length < 0)
                            {
                                success = false;
                            }
                            else
                            {
                                // A second opening brace right after the first block makes this an
                                // ifelse candidate.
                                if (token == TokenType.ProcedureStart)
                                {
                                    // second block
                                    secondBlockIndex = this.operations.Count;
                                    success = ParseProcedure(reader, buffer);

                                    if (!success)
                                    {
                                        // This break leaves the switch; the loop then exits
                                        // because success is false.
                                        break;
                                    }

                                    length = reader.ReadToken(buffer, out token);

                                    if (length < 0)
                                    {
                                        success = false;
                                        break;
                                    }
                                }

                                if (token == TokenType.Keyword)
                                {
                                    string ifOperator =
                                        WinAnsiTableEncoding.Instance.GetString(buffer, 0, length);

                                    // An if with two blocks is rejected, and an ifelse without a
                                    // second block is rejected.
                                    if (ifOperator == "if")
                                    {
                                        if (secondBlockIndex >= 0)
                                        {
                                            // if operator can't do later ifelse
                                            success = false;
                                            break;
                                        }
                                        else
                                        {
                                            // For "{ 1 } if" at an empty list: slots 0-3 are
                                            // reserved, the block occupies 4 (number) and 5
                                            // (return), and Count becomes 6. Slot 0 becomes if,
                                            // slot 1 stays None, slot 2 jumps to 4, and slot 3
                                            // jumps to 6.
                                            this.operations[ifIndex].Type = DataItemType.Operator;
                                            this.operations[ifIndex].Value =
                                                Array.IndexOf(operatorNames, "if");
                                            this.operations[ifIndex + 2].Type = DataItemType.Jump;
                                            this.operations[ifIndex + 2].Value = firstBlockIndex;
                                            this.operations[ifIndex + 3].Type = DataItemType.Jump;
                                            this.operations[ifIndex + 3].Value = this.operations.Count;
                                        }
                                    }
                                    else if (ifOperator == "ifelse")
                                    {
                                        if (secondBlockIndex < 0)
                                        {
                                            success = false;
                                            break;
                                        }
                                        else
                                        {
                                            // For "{ 1 } { 2 } ifelse" at an empty list: the first
                                            // block occupies 4-5, the second 6-7, and Count
                                            // becomes 8. Slot 1 jumps to 6 (second block), slot 2
                                            // to 4 (first block), and slot 3 to 8.
                                            this.operations[ifIndex].Type = DataItemType.Operator;
                                            this.operations[ifIndex].Value =
                                                Array.IndexOf(operatorNames, "ifelse");
                                            this.operations[ifIndex + 1].Type = DataItemType.Jump;
                                            this.operations[ifIndex + 1].Value = secondBlockIndex;
                                            this.operations[ifIndex + 2].Type = DataItemType.Jump;
                                            this.operations[ifIndex + 2].Value = firstBlockIndex;
                                            this.operations[ifIndex + 3].Type = DataItemType.Jump;
                                            this.operations[ifIndex + 3].Value = this.operations.Count;
                                        }
                                    }
                                    else
                                    {
                                        // Any keyword other than if or ifelse after a block fails
                                        // the parse.
                                        success = false;
                                    }
                                }
                                else
                                {
                                    // A token after the block or blocks that is not a keyword also
                                    // fails the parse.
                                    success = false;
                                }
                            }
                        }

                        break;

                    // A closing brace ends this nesting level. The return operator marks the
                    // block's end, and the caller resumes reading after it.
                    case TokenType.ProcedureEnd:
                        item = new DataItem();
                        item.Type = DataItemType.Operator;
                        item.Value = Array.IndexOf(operatorNames, "return");
                        this.operations.Add(item);
                        // exit the function
                        return true;

                    case TokenType.Keyword:
                        {
                            // operator
                            string operatorName = WinAnsiTableEncoding.Instance.GetString(buffer, 0, length);
                            // Operators are stored as their position in operatorNames, so the
                            // order of that array defines the encoding. An unknown name yields -1
                            // and fails the parse.
                            int operatorIndex = Array.IndexOf(operatorNames, operatorName);

                            if (operatorIndex < 0)
                            {
                                // invalid operator
                                success = false;
                            }
                            else
                            {
                                item = new DataItem(DataItemType.Operator, operatorIndex);
                                this.operations.Add(item);
                            }
                        }

                        break;

                    // Any other token type, such as names or strings, fails the parse.
                    default:
                        success = false;
                        break;
                }
            }

            // This is false after end of input, a tokenizer error or any rejected token, and true
            // only when a closing brace was reached.
            return success;
        }

        /// <summary>
        ///     Internal class that represents data item.
        /// </summary>
        private class DataItem
        {
            /// <summary>
            /// itemValue holds a number, an index into operatorNames or an index into operations,
            /// depending on itemType. The parameterless constructor leaves the type None and the
            /// value 0, which is the state of the reserved conditional slots.
            /// </summary>
            private DataItemType itemType;
            private double itemValue;

            /// <summary>
            ///     Initializes new instance of DataItem class.
            /// </summary>
            internal DataItem()
            {
            }

            /// <summary>
            ///     Initializes new instance of DataItem class.
            /// </summary>
            internal DataItem(DataItemType itemType, double itemValue)
            {
                this.itemType = itemType;
                this.itemValue = itemValue;
            }

            /// <summary>
            ///     Sets type of item.
            /// </summary>
            internal DataItemType Type
            {
                // These setters let the reserved conditional slots be filled in after their blocks
                // have been parsed.
                set { itemType = value; }
            }

            /// <summary>
            ///     Sets value of item.
            /// </summary>
            internal double Value
            {
                set { itemValue = value; }
            }
        }

        /// <summary>
        ///     Defines internal type of the data item in the PostScript function.
        /// </summary>
        private enum DataItemType
        {
            /// <summary>
            ///     Type not set.
            /// </summary>
            None,

            /// <summary>
            ///     Number value.
            /// </summary>
            Number,

            /// <summary>
            ///     Operator.
            /// </summary>
            Operator,

            /// <summary>
            ///     Contains a value that indicates index of calculator array that holds jump location.
            /// </summary>
            Jump
        }
    }
}
