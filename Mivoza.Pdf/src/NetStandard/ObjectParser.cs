using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Parses PDF object syntax from tokens that Tokenizer pulls from the source stream. Nested
    /// arrays and dictionaries are read by mutual recursion between ReadArray and ReadDictionaryEntries.
    /// Every reader reports malformed input by returning null, not by throwing.
    /// </summary>
    internal class ObjectParser
    {
        /// <summary>
        /// Exposes the tokenizer so callers share its position in the source stream with this
        /// parser.
        /// </summary>
        internal Tokenizer Tokenizer { get { return tokenizer; } }
        /// <summary>
        /// Replaces the security handler used for strings and stream data. Objects parsed before
        /// the change keep whatever the previous handler produced.
        /// </summary>
        internal PdfSecurityHandler SecurityHandler { set { crypto = value; } }

        // source stream
        private PdfStream source;

        // token reader
        private Tokenizer tokenizer;

        // security handler
        private PdfSecurityHandler crypto;

        // конструктор
        internal ObjectParser(PdfStream source)
        {
            // сохранить поток
            this.source = source;

            // обработчик
            tokenizer = new Tokenizer(source);

            // нет расшифровывания
            crypto = new NullSecurityHandler();
        }

        // -------------------- рекурсивное ---------------------

        // проверить запас стека для следующего уровня вложенности
        private static bool CanDescend()
        {
            // RuntimeHelpers.EnsureSufficientExecutionStack throws when too little stack remains
            // for another call level. Catching it turns deeply nested arrays or dictionaries into
            // a null result instead of a process-ending stack overflow.
            try
            {
                RuntimeHelpers.EnsureSufficientExecutionStack();
                // There is enough stack for one more nesting level.
                return true;
            }
            catch (InsufficientExecutionStackException)
            {
                // Callers treat false as a parse failure and return null.
                return false;
            }
        }

        // прочитать массив
        internal PdfCosArray ReadArray(byte[] text, long objectNumber, int generationNumber)
        {
            // если стека не хватает для вложенности
            if (!CanDescend())
            {
                // вывести null
                return null;
            }

            // создать массив
            PdfCosArray array = new PdfCosArray();

            // локальные переменные
            int d1 = 0;
            // d1 and d2 hold up to two integers that have not been added yet. They are held back
            // because "a b R" is only known to be a reference once R arrives. dataSize counts how
            // many of them are valid (0 to 2).
            int d2 = 0;

            // читать до конца массива
            int dataSize = 0;
            // Worked example: [1 2 3 0 R] yields 1, 2 and reference (3, 0). When the third integer
            // 3 arrives, 1 is added, 2 shifts into d1, and 3 goes into d2. When 0 arrives, 2 is
            // added and 3 shifts into d1. R then pairs 3 with 0.
            while (true)
            {
                // деталь
                TokenType detail;

                // прочитать группу
                int result = tokenizer.ReadToken(text, out detail);

                // если ошибка
                if (result < 0)
                {
                    // вывести null
                    return null;
                }

                // если не число и не ссылка
                switch (detail)
                {
                    // An integer does not flush the held numbers, because it may be part of a
                    // reference.
                    case TokenType.Integer:
                    // The reference keyword also must not flush them, because it consumes both.
                    case TokenType.Reference:
                    {
                        // Any other token, including the closing bracket, first adds the held
                        // numbers so they keep their place before the new element.
                        break;
                    }

                    // выгрузить накопленные числа
                    default:
                    {
                        // если есть первое число
                        if (dataSize > 0)
                        {
                            // добавить число
                            array.Add(new PdfCosNumber(d1));
                        }

                        // если есть второе число
                        if (dataSize > 1)
                        {
                            // добавить число
                            array.Add(new PdfCosNumber(d2));
                        }

                        // данных нет
                        dataSize = 0;

                        // After the flush, dataSize is 0, so the integer shift below can only
                        // trigger on a run of integers.
                        break;
                    }
                }

                // если третье число подряд
                if (detail == TokenType.Integer && dataSize == 2)
                {
                    // добавить число
                    array.Add(new PdfCosNumber(d1));

                    // сдвинуть
                    d1 = d2;

                    // уменьшить
                    dataSize--;
                }

                // проверить тип
                switch (detail)
                {
                    // если конец массива
                    case TokenType.ArrayEnd:
                    {
                        // закрыть массив
                        array.IsModified = false;

                        // вывести массив
                        return array;
                    }

                    // Tokens other than the closing bracket are handled by the next switch.
                    default:
                    {
                        // The closing bracket returns above, after the default branch has already
                        // flushed the held numbers.
                        break;
                    }
                }

                // проверить тип
                switch (detail)
                {
                    // если число или ссылка
                    case TokenType.Integer:
                    {
                        // если первое число
                        if (dataSize == 0)
                        {
                            // получить число
                            d1 = (int)StringHelper.ParseNumber(text, 0, result);
                        }

                        // если второе число
                        if (dataSize == 1)
                        {
                            // получить число
                            d2 = (int)StringHelper.ParseNumber(text, 0, result);
                        }

                        // увеличить
                        dataSize++;

                        // Integer tokens are truncated to int here. Values outside the int range
                        // wrap rather than fail.
                        break;
                    }

                    // если ссылка
                    case TokenType.Reference:
                    {
                        // если второе число
                        if (dataSize != 2)
                        {
                            // вывести null
                            return null;
                        }

                        // добавить ссылку
                        array.Add(new PdfCosIndirectReference(d1, d2));

                        // данных нет
                        dataSize = 0;

                        // A reference keyword is accepted only with exactly two held integers. "5
                        // R" or a bare "R" makes the whole array null.
                        break;
                    }

                    // если массив
                    case TokenType.ArrayStart:
                    {
                        // прочитать массив
                        PdfCosArray childrenArray = ReadArray(text, objectNumber, generationNumber);

                        // если null
                        if (childrenArray == null)
                        {
                            // вывести null
                            return null;
                        }

                        // положить массив
                        array.Add(childrenArray);

                        // A null child makes the whole array null, so one malformed nested value
                        // discards all of the enclosing array.
                        break;
                    }

                    // если словарь
                    case TokenType.DictionaryStart:
                    {
                        // прочитать словарь
                        PdfCosDictionary childrenDictionary = ReadDictionary(text, objectNumber, generationNumber);

                        // если null
                        if (childrenDictionary == null)
                        {
                            // вывести null
                            return null;
                        }

                        // положить словарь
                        array.Add(childrenDictionary);

                        // As with nested arrays, a failed nested dictionary fails the whole array.
                        break;
                    }

                    // если имя
                    case TokenType.Name:
                    {
                        // положить имя
                        array.Add(PdfNames.GetMatchingName("/" + WinAnsiTableEncoding.Instance.GetString(text, 0, result)));

                        // The name text is prefixed with "/" before lookup, so PdfNames is always
                        // queried with the slash form.
                        break;
                    }

                    // если число
                    case TokenType.Real:
                    {
                        // положить число
                        array.Add(new PdfCosNumber(StringHelper.ParseNumber(text, 0, result)));

                        // Real numbers are stored without the int cast used for integer
                        // tokens.
                        break;
                    }

                    // если строка
                    case TokenType.String:
                    {
                        // скопировать строку
                        byte[] buffer = new byte[result];
                        // The token bytes sit in text, which the next ReadToken call fills
                        // again. They are copied out so decryption and BinaryValue get their own
                        // buffer.
                        Array.Copy(text, buffer, result);

                        // расшифровать строку
                        buffer = crypto.Decrypt(buffer, (int)objectNumber, generationNumber);

                        // если результат пустой
                        if (buffer == null)
                        {
                            // создать подобие строки
                            buffer = new byte[0];
                        }

                        // положить строку
                        PdfCosString stringData = new PdfCosString(StringHelper.DecodeTextString(buffer, 0, buffer.Length));
                        // BinaryValue keeps the decrypted raw bytes next to the converted string.
                        // A null decryption result was replaced with an empty array, so this is
                        // never null.
                        stringData.BinaryValue = buffer;
                        // In an array a failed decryption becomes an empty string. ReadObject
                        // stores PdfCosNull in the same case.
                        array.Add(stringData);

                        // Strings are decrypted with the enclosing object's number and generation,
                        // which the callers pass down through every nesting level.
                        break;
                    }

                    // если true
                    case TokenType.True:
                    {
                        // положить истину
                        array.Add(new PdfCosBoolean(true));

                        break;
                    }

                    // если false
                    case TokenType.False:
                    {
                        // положить ложь
                        array.Add(new PdfCosBoolean(false));

                        break;
                    }

                    // если null
                    case TokenType.Null:
                    {
                        // положить null
                        array.Add(PdfCosNull.Instance);

                        break;
                    }

                    // если другое
                    default:
                    {
                        // вывести null
                        return null;
                    }
                }
            }
        }

        // прочитать словарь
        internal PdfCosDictionary ReadDictionary(byte[] text, long objectNumber, int generationNumber)
        {
            // вызвать простую загрузку
            Dictionary<PdfCosName, PdfCosObject> dictionary = ReadDictionaryEntries(text, objectNumber, generationNumber);

            // если null
            if (dictionary == null)
            {
                // вывести null
                return null;
            }

            return new PdfCosDictionary(dictionary);
        }

        //--------------------------------------------------------

        // прочитать словарь
        internal Dictionary<PdfCosName, PdfCosObject> ReadDictionaryEntries(byte[] text, long objectNumber, int generationNumber)
        {
            // если стека не хватает для вложенности
            if (!CanDescend())
            {
                // вывести null
                return null;
            }

            // создать переменные
            string currentName = null;
            // reset is set when a token was already read ahead while deciding whether a number was
            // a reference. The inner loop then processes that token again instead of reading a new
            // one.
            bool reset = true;

            // создать словарь
            Dictionary<PdfCosName, PdfCosObject> dictionary = new Dictionary<PdfCosName, PdfCosObject>();

            // читать до конца словаря
            while (true)
            {
                // деталь
                TokenType detail;

                // прочитать группу
                int result = tokenizer.ReadToken(text, out detail);

                // если null
                if (result < 0)
                {
                    // вывести null
                    return null;
                }

                // обработать группу
                reset = true;

                // пока группу нужно обработать повторно
                while (reset)
                {
                    // закрыть повтор
                    reset = false;

                    // если конец словаря
                    if (detail == TokenType.DictionaryEnd)
                    {
                        // вывести словарь
                        return dictionary;
                    }

                    // если это только конец объекта
                    if (detail == TokenType.Keyword && result == 2 && text[0] == 73 && text[1] == 68)
                    {
                        // вывести словарь
                        return dictionary;
                    }

                    // если начинается не имя
                    if (detail != TokenType.Name)
                    {
                        // вывести null
                        return null;
                    }

                    // получить имя
                    currentName = WinAnsiTableEncoding.Instance.GetString(text, 0, result);

                    // прочитать группу значения
                    result = tokenizer.ReadToken(text, out detail);

                    // если null
                    if (result < 0)
                    {
                        // вывести null
                        return null;
                    }

                    // значение
                    PdfCosObject value;

                    // проверить тип
                    switch (detail)
                    {
                        // если массив
                        case TokenType.ArrayStart:
                        {
                            // прочитать массив
                            value = ReadArray(text, objectNumber, generationNumber);

                            // если null
                            if (value == null)
                            {
                                // вывести null
                                return null;
                            }

                            // A failed nested array makes the whole dictionary null.
                            break;
                        }

                        // если словарь
                        case TokenType.DictionaryStart:
                        {
                            // прочитать словарь
                            value = ReadDictionary(text, objectNumber, generationNumber);

                            // если null
                            if (value == null)
                            {
                                // вывести null
                                return null;
                            }

                            // A failed nested dictionary makes the whole dictionary null.
                            break;
                        }

                        // если имя
                        case TokenType.Name:
                        {
                            // получить имя
                            value = PdfNames.GetMatchingName("/" + WinAnsiTableEncoding.Instance.GetString(text, 0, result));

                            // A name value is stored as a name object. The key itself is looked up
                            // separately with its own "/" prefix.
                            break;
                        }

                        // если число
                        case TokenType.Real:
                        {
                            // получить число
                            value = new PdfCosNumber(StringHelper.ParseNumber(text, 0, result));

                            break;
                        }

                        // если строка
                        case TokenType.String:
                        {
                            // скопировать строку
                            byte[] buffer = new byte[result];
                            Array.Copy(text, buffer, result);

                            // расшифровать строку
                            buffer = crypto.Decrypt(buffer, (int)objectNumber, generationNumber);

                            // если результат не пуст
                            if (buffer != null)
                            {
                                // получить строку
                                value = new PdfCosString(StringHelper.DecodeTextString(buffer, 0, buffer.Length));

                                // установить бинарное представление
                                (value as PdfCosString).BinaryValue = buffer;
                            }

                            // иначе
                            else
                            {
                                // получить пустую строку
                                value = new PdfCosString();
                            }

                            // In a dictionary a failed decryption becomes an empty PdfCosString.
                            // It has no BinaryValue set in that case.
                            break;
                        }

                        // если true
                        case TokenType.True:
                        {
                            // получить истину
                            value = new PdfCosBoolean(true);

                            break;
                        }

                        // если false
                        case TokenType.False:
                        {
                            // получить ложь
                            value = new PdfCosBoolean(false);

                            break;
                        }

                        // если null
                        case TokenType.Null:
                        {
                            // получить null
                            value = PdfCosNull.Instance;

                            // The shared null instance PdfCosNull.Instance is used here,
                            // while ReadValue creates a new PdfCosNull.
                            break;
                        }

                        // если число или ссылка
                        case TokenType.Integer:
                        {
                            // сохранить число
                            long numberValue = (long)StringHelper.ParseNumber(text, 0, result);

                            // получить группу
                            result = tokenizer.ReadToken(text, out detail);

                            // если null
                            if (result < 0)
                            {
                                // вывести null
                                return null;
                            }

                            // если за числом следует конец словаря, имя или данные изображения
                            if (detail == TokenType.DictionaryEnd || detail == TokenType.Name || (detail == TokenType.Keyword && result == 2 && text[0] == 73 && text[1] == 68))
                            {
                                // положить число в словарь
                                PdfCosName numberName = PdfNames.GetMatchingName("/" + currentName);
                                // A plain integer value is stored right away under the pending
                                // key. A repeated key overwrites the earlier entry, here and in
                                // the normal store below.
                                dictionary[numberName] = new PdfCosNumber(numberValue);

                                // обработать группу повторно
                                reset = true;
                                // Reprocesses the read-ahead token, which is a closing token, the
                                // end keyword or the next key.
                                continue;
                            }

                            // если ссылка
                            else if (detail == TokenType.Integer)
                            {
                                // сохранить число
                                long generationValue = (long)StringHelper.ParseNumber(text, 0, result);

                                // получить группу
                                result = tokenizer.ReadToken(text, out detail);

                                // если null
                                if (result < 0)
                                {
                                    // вывести null
                                    return null;
                                }

                                // если ссылка
                                if (detail == TokenType.Reference)
                                {
                                    // ссылка
                                    value = new PdfCosIndirectReference((int)numberValue, (int)generationValue);
                                    // numberValue and generationValue were read as long and are truncated to int for the
                                    // reference.
                                    break;
                                }
                            }

                            // This is reached for a number followed by anything other than a key,
                            // an end token or a second integer. It is also reached for two
                            // integers not followed by the reference keyword. The whole dictionary
                            // is then null.
                            return null;
                        }

                        // иначе
                        default:
                        {
                            // A key followed by a closing bracket, an end token or any other
                            // keyword makes the dictionary null.
                            return null;
                        }
                    }

                    // если имя не пусто
                    if (currentName != null)
                    {
                        // если имя не пусто
                        if (currentName.Length > 0)
                        {
                            // получить имя
                            PdfCosName name = PdfNames.GetMatchingName("/" + currentName);

                            // положить в словарь
                            dictionary[name] = value;
                        }
                    }

                    // сбросить имя
                    currentName = null;
                    // Clearing the key means the next token must again be a name. Keys that are
                    // empty are parsed but never stored.
                    value = null;
                }
            }
        }

        // прочитать значение
        internal PdfCosObject ReadValue(byte[] text, int objectNumber)
        {
            // значение
            PdfCosObject value = null;
            // Reads one bare value outside an "obj" wrapper. Unlike the other readers, it does not
            // decrypt strings, and it never builds references.
            TokenType detail;

            // получить группу
            int result = tokenizer.ReadToken(text, out detail);

            // если null
            if (result < 0)
            {
                // вывести null
                return null;
            }

            // если массив
            switch (detail)
            {
                // Nested content is parsed with object number 0 and generation 0. Any string
                // inside an array or dictionary is therefore decrypted with those values, not with
                // objectNumber.
                case TokenType.ArrayStart:
                {
                    // прочитать массив
                    value = ReadArray(text, 0L, 0);

                    // если null
                    if (value == null)
                    {
                        // вывести null
                        return null;
                    }

                    break;
                }

                // если словарь
                case TokenType.DictionaryStart:
                {
                    // прочитать словарь
                    Dictionary<PdfCosName, PdfCosObject> dictionary = ReadDictionaryEntries(text, 0L, 0);

                    // если null
                    if (dictionary == null)
                    {
                        // вывести null
                        return null;
                    }

                    // получить словарь
                    value = new PdfCosDictionaryContainer(dictionary);
                    (value as PdfCosDictionaryContainer).LoadedNumber = objectNumber;
                    (value as PdfCosDictionaryContainer).OriginalObjectNumber = objectNumber;

                    break;
                }

                // если имя
                case TokenType.Name:
                {
                    // получить имя
                    value = PdfNames.GetMatchingName("/" + WinAnsiTableEncoding.Instance.GetString(text, 0, result));

                    break;
                }

                // если число
                case TokenType.Integer:
                // An integer token becomes a plain number here even if it would have started "a b
                // R" elsewhere.
                case TokenType.Real:
                {
                    // получить число
                    value = new PdfCosNumber(StringHelper.ParseNumber(text, 0, result));

                    // Only the dictionary branch records objectNumber on the result.
                    break;
                }

                // если строка
                case TokenType.String:
                {
                    // получить строку
                    value = new PdfCosString(StringHelper.DecodeTextString(text, 0, result));

                    // The string is converted straight from the token bytes, without decryption
                    // and without BinaryValue.
                    break;
                }

                // если true
                case TokenType.True:
                {
                    // получить истину
                    value = new PdfCosBoolean(true);

                    break;
                }

                // если false
                case TokenType.False:
                {
                    // получить ложь
                    value = new PdfCosBoolean(false);

                    break;
                }

                // если null
                case TokenType.Null:
                {
                    // получить null
                    value = new PdfCosNull();

                    break;
                }

                // иначе
                default:
                {
                    // вывести null
                    return null;
                }
            }

            // вернуть значение
            return value;
        }

        // прочитать объект
        internal PdfCosObject ReadObject(byte[] text, bool checkLength = true)
        {
            // объект
            PdfCosObject value = null;

            // локальные переменные
            long objectNumber = 0L;
            // Expected layout is "<number> <generation> obj <value> endobj", or a dictionary
            // followed by "stream".
            int generationNumber = 0;
            // True means the token after the value has already been read. False means one more
            // token must be read before checking for stream or endobj.
            bool isIndirectReference = false;
            // A value of 0 means the object has no stream data. The later code uses it to decide
            // between a stream container and a plain dictionary.
            long streamStartPosition = 0;

            // поток
            PdfBlockStream stream = null;

            // получить группу
            TokenType detail;
            // The object number is read as an integer token and truncated to int, even though it
            // is kept in a long.
            int result = tokenizer.ReadToken(text, out detail);

            // если null
            if (result < 0)
            {
                // вывести null
                return null;
            }

            // если не число
            if (detail != TokenType.Integer)
            {
                // вывести null
                return null;
            }

            // получить номер
            objectNumber = (int)StringHelper.ParseNumber(text, 0, result);

            // получить группу
            result = tokenizer.ReadToken(text, out detail);

            // если null
            if (result < 0)
            {
                // вывести null
                return null;
            }

            // если не число
            if (detail != TokenType.Integer)
            {
                // вывести null
                return null;
            }

            // получить номер
            generationNumber = (int)StringHelper.ParseNumber(text, 0, result);

            // получить группу
            result = tokenizer.ReadToken(text, out detail);

            // если null
            if (result < 0)
            {
                // вывести null
                return null;
            }

            // если не obj
            if (detail != TokenType.Obj)
            {
                // вывести null
                return null;
            }

            // получить группу
            result = tokenizer.ReadToken(text, out detail);

            // если null
            if (result < 0)
            {
                // вывести null
                return null;
            }

            // пока без завершающего слова
            isIndirectReference = false;

            // проверить тип
            switch (detail)
            {
                // если массив
                case TokenType.ArrayStart:
                {
                    // прочитать массив
                    value = ReadArray(text, objectNumber, generationNumber);

                    // если null
                    if (value == null)
                    {
                        // вывести null
                        return null;
                    }

                    // Array, dictionary and other one-token values leave isIndirectReference
                    // false, so the following token is read after the switch.
                    break;
                }

                // если словарь
                case TokenType.DictionaryStart:
                {
                    // прочитать словарь
                    value = ReadDictionary(text, objectNumber, generationNumber);

                    // если null
                    if (value == null)
                    {
                        // вывести null
                        return null;
                    }

                    break;
                }

                // если имя
                case TokenType.Name:
                {
                    // получить имя
                    value = PdfNames.GetMatchingName("/" + WinAnsiTableEncoding.Instance.GetString(text, 0, result));

                    break;
                }

                // если число
                case TokenType.Real:
                {
                    // получить число
                    value = new PdfCosNumber(StringHelper.ParseNumber(text, 0, result));

                    break;
                }

                // если строка
                case TokenType.String:
                {
                    // скопировать строку
                    byte[] buffer = new byte[result];
                    Array.Copy(text, buffer, result);

                    // расшифровать строку
                    buffer = crypto.Decrypt(buffer, (int)objectNumber, generationNumber);

                    // если данные не пусты
                    if (buffer != null)
                    {
                        // получить строку
                        value = new PdfCosString(StringHelper.DecodeTextString(buffer, 0, buffer.Length));

                        // установить бинарное представление
                        (value as PdfCosString).BinaryValue = buffer;
                    }

                    // иначе
                    else
                    {
                        // получить null
                        value = PdfCosNull.Instance;
                    }

                    break;
                }

                // если true
                case TokenType.True:
                {
                    // получить истину
                    value = new PdfCosBoolean(true);

                    break;
                }

                // если false
                case TokenType.False:
                {
                    // получить ложь
                    value = new PdfCosBoolean(false);

                    break;
                }

                // если null
                case TokenType.Null:
                {
                    // получить null
                    value = PdfCosNull.Instance;

                    break;
                }

                // если число, перед потоком
                case TokenType.Integer:
                {
                    // сохранить число
                    int numberValue = (int)StringHelper.ParseNumber(text, 0, result);

                    // получить группу
                    result = tokenizer.ReadToken(text, out detail);

                    // если null
                    if (result < 0)
                    {
                        // вывести null
                        return null;
                    }

                    // если поток или конец объекта
                    if (detail == TokenType.Stream || detail == TokenType.EndObj)
                    {
                        // получить число
                        value = new PdfCosNumber(numberValue);

                        // завершающее слово получено
                        isIndirectReference = true;
                    }

                    // если ссылка
                    else if (detail == TokenType.Integer)
                    {
                        // сохранить число
                        int generationValue = (int)StringHelper.ParseNumber(text, 0, result);

                        // получить группу
                        result = tokenizer.ReadToken(text, out detail);

                        // если null
                        if (result < 0)
                        {
                            // вывести null
                            return null;
                        }

                        // если ссылка
                        if (detail == TokenType.Reference)
                        {
                            // ссылка
                            value = new PdfCosIndirectReference(numberValue, generationValue);
                        }

                        // иначе
                        else
                        {
                            // вывести null
                            return null;
                        }
                    }

                    // иначе
                    else
                    {
                        // вывести null
                        return null;
                    }

                    // An integer directly followed by stream or endobj is the whole value. That
                    // token was already read, so it is not read again.
                    break;
                }

                // если конец объекта
                case TokenType.EndObj:
                {
                    // получить пустой объект
                    value = PdfCosNull.Instance;

                    // завершающее слово получено
                    isIndirectReference = true;

                    // "N G obj endobj" with no value yields the shared null object.
                    break;
                }

                // иначе
                default:
                {
                    // вывести null
                    return null;
                }
            }

            // если завершающее слово не получено
            if (isIndirectReference == false)
            {
                // получить группу
                result = tokenizer.ReadToken(text, out detail);

                // если null
                if (result < 0)
                {
                    // вывести null
                    return null;
                }
            }

            // если начинается поток
            if (detail == TokenType.Stream)
            {
                // начало чтения
                int peekData = source.ReadByte();

                // пока пробел
                while (peekData == 32)
                {
                    // прочитать следующий байт
                    peekData = source.ReadByte();
                }

                // если переход на новую строку
                if (peekData == 13)
                {
                    // проверить следующий байт
                    peekData = source.Peek();

                    // если перевод строки
                    if (peekData == 10)
                    {
                        // пропустить
                        peekData = source.ReadByte();
                    }
                }

                // получить смещение
                streamStartPosition = source.Position;

                // если перед потоком не словарь
                if (!(value is PdfCosDictionary))
                {
                    // вывести null
                    return null;
                }

                // длина потока
                int streamLength = (value as PdfCosDictionary).GetKeyValueAsInt("/Length", -1);

                // если длина известна и её нужно проверить
                if (streamLength >= 0 && checkLength == true)
                {
                    // загрузить поток
                    stream = ReadStream(streamLength, (int)objectNumber, generationNumber, crypto, text);
                }
            }

            // если конец объекта
            else if (detail == TokenType.EndObj)
            {
                // не поток
                streamStartPosition = 0L;
            }

            // иначе
            else
            {
                // не поток
                streamStartPosition = 0L;
            }

            // если словарь
            if (value.Type == PdfCosObjectType.Dictionary)
            {
                // контейнер
                PdfCosDictionaryContainer valueDictionary = null;

                // если блок потока
                if (streamStartPosition > 0L)
                {
                    // получить контейнер
                    valueDictionary = (value as PdfCosDictionary).AsStream();

                    // установить поток
                    (valueDictionary as PdfCosStream).InternalStream = stream;

                    // установить смещение в потоке
                    (valueDictionary as PdfCosStream).Id = streamStartPosition;

                    // установить регистрацию
                    (valueDictionary as PdfCosStream).AllowProcessing = !checkLength;
                }
                else
                {
                    // получить контейнер
                    valueDictionary = (value as PdfCosDictionary).AsContainer();
                }

                // установить координаты объекта
                valueDictionary.LoadedNumber = objectNumber;
                // LoadedNumber and OriginalObjectNumber both start as the parsed object number.
                valueDictionary.OriginalObjectNumber = objectNumber;
                // The generation is stored only on dictionary results. Other value kinds drop the
                // object number and generation.
                valueDictionary.IncreaseConfig = generationNumber;

                // сохранить новый объект
                value = valueDictionary;
            }

            // вернуть значение
            return value;
        }

        // прочитать поток
        internal PdfBlockStream ReadStream(int length, int objectNumber, int generationNumber, PdfSecurityHandler crypto, byte[] buffer)
        {
            // локальные переменные
            int blockSize = 0;
            // Copies length bytes from the source into a new block stream, using buffer as scratch
            // space. The caller's buffer contents are overwritten.
            int readed = 0;

            // создать блок поток
            PdfBlockStream stream = new PdfBlockStream();

            // Example: a 4096-byte buffer and a length of 10000 give reads of 4096, 4096 and 1808
            // bytes.
            while (true)
            {
                // A length of 0 reads nothing and yields an empty stream.
                blockSize = buffer.Length < length ? buffer.Length : length;

                // прочитать из исходного потока
                readed = source.Read(buffer, 0, blockSize);

                // записать в результирующий поток
                stream.Write(buffer, 0, readed);

                // уменьшить осталось
                length -= readed;

                // если ещё осталось
                if (length > 0)
                {
                    // если блок прочитан полностью
                    if (blockSize == readed)
                    {
                        // продолжить
                        continue;
                    }

                    // иначе
                    else
                    {
                        // прервать
                        break;
                    }
                }

                // иначе
                else
                {
                    // прервать
                    break;
                }
            }

            // сбросить позицию потока
            stream.Position = 0L;

            // расшифровать поток
            stream = crypto.Decrypt(stream, objectNumber, generationNumber) as PdfBlockStream;

            // вернуть расшифрованный поток
            return stream;
        }
    }
}
