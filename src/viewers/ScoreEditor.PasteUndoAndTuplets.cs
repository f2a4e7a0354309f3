/*
 * Supports the score editor's paste, undo/redo, octave transposition, tuplet and tie operations on
 * a MusicXML part-wise score model. Paste helpers work in stages: getCurClef, getCurKey and
 * getCurTime find the attributes already in force, deleteRepeatedClefTimeKey strips repeats from
 * pasted items, updateStaff renumbers staffs, getMixedItems merges several staff measures and
 * mixMeasures reconciles a pasted staff's leading attributes with the target's. Edits go through
 * Edit calls and dataWriter methods that append to the shared undoRedoActionsCache list.
 * saveUndoRedoOperations then moves that batch into undoRedoActionsAllMeasures, which
 * undoOperation and redoOperation walk through indexUndoRedo. The remaining members build clef and
 * time objects from window indexes, refresh the viewer and play notes at the cursor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelteRix.musicxml;
using WelteRix.musicxmlUtilities;
using WelteRix.utilities;

namespace WelteRix.viewers
{
    /**
     * Classe resposável por editar a partitura
     * contida em um ScoreViewer
     **/
    public partial class ScoreEditor
    {
        /// <summary>
        /// Apaga os Wedges, Slurs e Octave Shifts contidos na região selecionada.
        /// Os Wedges são direction com diretion-type wedge dentro do list do measure
        /// Os Slurs são notation com slur dentro da nota que está dentro do measure
        /// Os Octave Shifts são diretion com diretion-type octave-shift dentro do list
        /// </summary>
        private void deleteWedgeSlurOctaveShifts(scorepartwisePartMeasure[] measures, scorepartwisePartMeasure curMeasure, int m, int indexTrack, int staffN)
        {
            // Only the track and measure index are set on this position; the tie, wedge, octave
            // and slur helpers below receive it, and removeEnding later reads its measure index.
            CursorPosition cursorPosition = new CursorPosition();
            cursorPosition.IndexTrack = indexTrack;
            cursorPosition.IndexMeasure = m;

            if (curMeasure.Items != null)
            {
                // Works on a copy of the items, so removals that the helpers make on
                // curMeasure.Items can be detected afterwards by comparing list sizes.
                List<object> itemsStaff = new List<object>(curMeasure.Items);
                for (int i = 0; i < itemsStaff.Count; i++)
                {
                    // Size before anything at index i is removed, used after the direction helpers
                    // run to tell how many items they took out.
                    int newSize = itemsStaff.Count;
                    object item = itemsStaff[i];

                    // GetType() equality matches the exact type, so the direction and note
                    // branches handle only items of exactly those classes; other items pass
                    // through untouched.
                    if (item.GetType() == typeof(direction))
                    {
                        direction direction = (direction)item;
                        if (direction.getStaffN() == staffN)
                        {
                            // Wedges are looked up on this direction through dataReader, and
                            // removeWedgeItem receives the item's index in curMeasure together
                            // with the cursor position.
                            List<wedge> listWedge = dataReader.getWedge(direction);
                            if (listWedge.Count > 0)
                            {
                                removeWedgeItem(i, curMeasure, cursorPosition);
                            }

                            // The octave-shift list is read from the same direction object that
                            // was checked for wedges.
                            List<octaveshift> listOctShift = dataReader.getOctaveShift(direction);
                            if (listOctShift.Count > 0)
                            {
                                removeOctaveItem(i, curMeasure, cursorPosition);
                            }

                            //atualiza itemsStaff caso alguma remoção tenha ocorrido
                            //e corrige o indice i
                            itemsStaff = new List<object>(curMeasure.Items);
                            // Re-reads the measure and moves i back by the number of removed
                            // items, so the loop's i++ lands on the item that slid into the freed
                            // slot. Example: 10 items before and 9 after give difTam 1, so i drops
                            // by 1 and the next pass reads index i again.
                            int novoTam = itemsStaff.Count;
                            int difTam = newSize - novoTam;
                            i -= difTam;
                            // Clamping at -1 makes the next pass start at index 0 when removals
                            // near the front would push i lower; for example i = 0 with two items
                            // removed gives -2, clamped to -1.
                            i = Math.Max(i, -1);
                        }
                    }
                    else if (item.GetType() == typeof(note))
                    {
                        note note = (note)item;
                        if (note.getStaffN() == staffN)
                        {
                            // The tie start is removed from this note with the undo cache, then
                            // removeTieStop is called with the same note and cursor position.
                            if (dataReader.containsTie(note, startstopcontinue.start))
                            {
                                dataWriter.removeNoteTie(note, startstopcontinue.start, undoRedoActionsCache);
                                removeTieStop(cursorPosition, note);
                            }

                            // A tie stop on the note is handled the same way, with removeTieStart
                            // called after the stop is removed.
                            if (dataReader.containsTie(note, startstopcontinue.stop))
                            {
                                dataWriter.removeNoteTie(note, startstopcontinue.stop, undoRedoActionsCache);
                                removeTieStart(cursorPosition, note);
                            }

                            // Slurs live inside the note's notations, so the check reads the note
                            // itself and hands its index i in curMeasure to removeSlurItem.
                            List<slur> listSlur = dataReader.getSlurs(note);
                            if (listSlur.Count > 0)
                            {
                                removeSlurItem(i, curMeasure, cursorPosition);
                            }
                        }
                    }
                }
                // The local list, refreshed after direction removals, becomes the measure's items;
                // removeEnding then runs on the measure index carried by the position.
                curMeasure.Items = itemsStaff.ToArray();
                removeEnding(cursorPosition.IndexMeasure, measures);
            }
        }

        /// <summary>
        /// Apaga os elementos Clefs, Keys e Times que estão repetidos no começo dos itens a serem colados
        /// </summary>
        private void deleteRepeatedClefTimeKey(List<object> itemsToBePasted, clef clefAt0, key keyAt0, time timeAt0)
        {
            // clefAt0, keyAt0 and timeAt0 start as the values in force before the paste point and
            // are advanced to each kept entry, so an entry is dropped when it equals the last one
            // seen. Example: with G in force, pasted clefs G, F, F keep only the single F.
            for (int i = 0; i < itemsToBePasted.Count; i++)
            {
                object item = itemsToBePasted[i];
                // Only attributes elements are pruned; notes and other pasted items stay as they
                // are.
                if (item.GetType() == typeof(attributes))
                {
                    attributes attribute = (attributes)item;

                    // A null or zero-length clef array is left alone, so an attributes element
                    // without clefs keeps that state.
                    if (attribute.clef != null && attribute.clef.Length != 0)
                    {
                        List<clef> listClefs = new List<clef>(attribute.clef);
                        for (int j = 0; j < listClefs.Count; j++)
                        {
                            clef clefItem = listClefs[j];
                            //Apaga a Clef caso ela seja igual ao último elemento Clef visto
                            if (clefAt0 != null && dataReader.isSameClef(clefAt0, clefItem))
                            {
                                listClefs.RemoveAt(j);
                                // Stepping j back keeps the element that moved into slot j from
                                // being skipped; the same pattern is used for keys, times and
                                // whole items below.
                                j--;
                            }
                            else
                            {
                                clefAt0 = clefItem;
                            }
                        }
                        // An emptied array is replaced with null rather than a zero-length array,
                        // matching the null-or-empty checks used for these arrays throughout this
                        // file.
                        if (listClefs.Count == 0)
                        {
                            attribute.clef = null;
                        }
                        else
                        {
                            attribute.clef = listClefs.ToArray();
                        }
                    }

                    // Keys follow the same last-seen rule as clefs, with keyAt0 carried across
                    // every attributes element in the list.
                    if (attribute.key != null && attribute.key.Length != 0)
                    {
                        List<key> listKeys = new List<key>(attribute.key);
                        for (int j = 0; j < listKeys.Count; j++)
                        {
                            key keyItem = listKeys[j];
                            //Apaga a key caso ela seja igual ao último elemento key visto
                            if (keyAt0 != null && keyItem.getFifthsInt() == keyAt0.getFifthsInt())
                            {
                                // Keys are compared only by their fifths value, so two keys with
                                // equal fifths count as a repeat regardless of any other field.
                                listKeys.RemoveAt(j);
                                j--;
                            }
                            else
                            {
                                keyAt0 = keyItem;
                            }
                        }
                        if (listKeys.Count == 0)
                        {
                            attribute.key = null;
                        }
                        else
                        {
                            attribute.key = listKeys.ToArray();
                        }
                    }

                    // Times follow the same rule, compared through dataReader.isSameTime rather
                    // than by reference.
                    if (attribute.time != null && attribute.time.Length != 0)
                    {
                        List<time> listTimes = new List<time>(attribute.time);
                        for (int j = 0; j < listTimes.Count; j++)
                        {
                            time timeItem = listTimes[j];
                            //Apaga o time caso ele seja igual ao último elemento time visto
                            if (timeAt0 != null && dataReader.isSameTime(timeAt0, timeItem))
                            {
                                listTimes.RemoveAt(j);
                                j--;
                            }
                            else
                            {
                                timeAt0 = timeItem;
                            }
                        }
                        if (listTimes.Count == 0)
                        {
                            attribute.time = null;
                        }
                        else
                        {
                            attribute.time = listTimes.ToArray();
                        }
                    }

                    // An attributes element left with nothing after the pruning is dropped from
                    // the pasted items entirely, and i is stepped back so the next item isn't
                    // skipped.
                    if (dataReader.isEmptyAttributes(attribute))
                    {
                        itemsToBePasted.RemoveAt(i);
                        i--;
                    }
                }
            }
        }

        /// <summary>
        /// Retorna a clef que está ativa até indexMeasure
        /// </summary>
        private clef getCurClef(scorepartwisePart currentPart, int indexMeasure, int staffN)
        {
            // Scans measures 0 to indexMeasure - 1, so the measure at indexMeasure itself is not
            // considered; later matches overwrite earlier ones, giving the last clef for staffN.
            // Returns null when the part has no measures or no matching clef appears, for example
            // with indexMeasure 0.
            clef clefChosen = null;
            if (currentPart.measure != null)
            {
                for (int m = 0; m < indexMeasure; m++)
                {
                    scorepartwisePartMeasure measure = currentPart.measure[m];
                    if (measure.Items != null)
                    {
                        foreach (object item in measure.Items)
                        {
                            if (item.GetType() == typeof(attributes))
                            {
                                attributes attribute = (attributes)item;
                                if (attribute.clef != null && attribute.clef.Length != 0)
                                {
                                    foreach (clef clefItem in attribute.clef)
                                    {
                                        // Clefs are matched by their number against staffN, so
                                        // clefs for other staffs in the same attributes element
                                        // are ignored.
                                        if (clefItem.getNumberInt() == staffN)
                                        {
                                            clefChosen = clefItem;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return clefChosen;
        }

        /// <summary>
        /// Retorna a key que está ativa até indexMeasure
        /// </summary>
        private key getCurKey(scorepartwisePart currentPart, int indexMeasure)
        {
            // Unlike getCurClef this takes no staff number: the last key of any attributes element
            // before indexMeasure wins, whatever staff it belongs to.
            key keyChosen = null;
            if (currentPart.measure != null)
            {
                for (int m = 0; m < indexMeasure; m++)
                {
                    scorepartwisePartMeasure measure = currentPart.measure[m];
                    if (measure.Items != null)
                    {
                        foreach (object item in measure.Items)
                        {
                            if (item.GetType() == typeof(attributes))
                            {
                                attributes attribute = (attributes)item;
                                if (attribute.key != null && attribute.key.Length != 0)
                                {
                                    foreach (key keyItem in attribute.key)
                                    {
                                        // When one attributes element lists several keys, the last
                                        // one in the array is kept.
                                        keyChosen = keyItem;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return keyChosen;
        }

        /// <summary>
        /// Retorna o time que está ativo entre startMeasure e endMeasure
        /// </summary>
        private time getCurTime(scorepartwisePart currentPart, int startMeasure, int endMeasure)
        {
            // The range is half open: startMeasure is scanned and endMeasure is not, so equal
            // bounds return null.
            time timeChosen = null;
            if (currentPart.measure != null)
            {
                for (int m = startMeasure; m < endMeasure; m++)
                {
                    scorepartwisePartMeasure measure = currentPart.measure[m];
                    if (measure.Items != null)
                    {
                        foreach (object item in measure.Items)
                        {
                            if (item.GetType() == typeof(attributes))
                            {
                                attributes attribute = (attributes)item;
                                if (attribute.time != null && attribute.time.Length != 0)
                                {
                                    foreach (time timeItem in attribute.time)
                                    {
                                        // As with keys, the last time seen in the range is
                                        // returned, with no staff filtering.
                                        timeChosen = timeItem;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return timeChosen;
        }

        /// <summary>
        /// Retorna a duração do time o que está contido no itensToBePasted
        /// </summary>
        private decimal getTimeDuration(List<object> itemsToBePasted)
        {
            // Only the first attributes element found before any note is examined, because the
            // method returns from inside that branch.
            foreach (object item in itemsToBePasted)
            {
                if (item.GetType() == typeof(attributes))
                {
                    // -1 marks that no usable time was found; it stays so if the attributes has no
                    // time or every time gives a negative duration from dataReader.
                    decimal duration = decimal.MinusOne;
                    attributes attribute = (attributes)item;
                    if (attribute.time != null && attribute.time.Length != 0)
                    {
                        foreach (time timeItem in attribute.time)
                        {
                            decimal timeDuration = dataReader.getTimeDuration(timeItem);
                            // When several times are present, the last one with a non-negative
                            // duration wins.
                            if (timeDuration >= 0)
                            {
                                duration = timeDuration;
                            }
                        }
                    }
                    return duration;
                }
                else if (item.GetType() == typeof(note))
                {
                    // A note reached before any attributes means the pasted data does not open
                    // with a time, so -1 is returned.
                    break;
                }
            }
            return decimal.MinusOne;
        }

        /// <summary>
        /// Mixa os dados de um staff pertido contidos no measureFromStaff com os dados do mesmo staf da track inicial
        /// </summary>
        private List<object> mixMeasures(scorepartwisePartMeasure measureFromStaffStart, scorepartwisePartMeasure measureFromStaff, bool isNotationPasteVal, int measureIndex)
        {
            //Itens da track inicial
            List<object> itemsStaffStart = new List<object>(measureFromStaffStart.Items);
            //Itens da track colada
            List<object> itemsStaff = new List<object>(measureFromStaff.Items);
            //List de attributes do staff da track inicial
            List<attributes> listAttInit = new List<attributes>();
            //Booleano que indica se deve-se parar de pegar os attributes
            bool stopGettingAttInit = false;

            //Organiza os atributos no itemsStaff
            for (int i = 0; i < itemsStaff.Count; i++)
            {
                // The first pass splits the pasted staff at its first note: attributes before it
                // are collected in listAttInit for merging, while later attributes lose their time
                // and are removed if that leaves them empty.
                object item = itemsStaff[i];
                if (item.GetType() == typeof(attributes))
                {
                    attributes att = (attributes)item;
                    //Salta um elemento caso tenha colado time quando o compasso começa do meio
                    if (att.time != null && stopGettingAttInit)
                    {
                        att.time = null;
                        if (dataReader.isEmptyAttributes(att))
                        {
                            // Removing the emptied element and stepping i back keeps the scan
                            // aligned with the shortened list.
                            itemsStaff.RemoveAt(i);
                            i--;
                        }
                    }
                    if (!stopGettingAttInit)
                    {
                        listAttInit.Add(att);
                    }
                }
                //Caso encontre uma nota dos itens colados, so pega attributes que vierem antes dessa nota
                if (item.GetType() == typeof(note))
                {
                    // The flag is set after the attributes checks, so each item is judged by the
                    // state left by the items before it.
                    stopGettingAttInit = true;
                }
            }

            //Atualiza os attributes da track inicial para os valores da track colada
            for (int i = 0; i < itemsStaffStart.Count; i++)
            {
                // The second pass reads the target staff's leading attributes, stopping at its
                // first note, and copies their values into listAttInit[0], the first collected
                // attributes element, according to isNotationPasteVal and measureIndex.
                object item = itemsStaffStart[i];
                if (item.GetType() == typeof(attributes))
                {
                    attributes attributeTrackCopied = (attributes)item;

                    // With no pasted attributes to update, the target's own attributes object, the
                    // same instance and not a copy, is put at the front of the pasted items, but
                    // only for notation paste or the first measure; otherwise nothing is taken
                    // from it.
                    if (listAttInit.Count == 0)
                    {
                        if (isNotationPasteVal || measureIndex == 0)
                        {
                            listAttInit.Add(attributeTrackCopied);
                            // Because it is also added to listAttInit, any further target
                            // attributes before the first note fall into the else branch and are
                            // merged into it.
                            itemsStaff.Insert(0, attributeTrackCopied);
                        }
                        continue;
                    }
                    else
                    {
                        //Atualiza clef
                        if (attributeTrackCopied.clef != null)
                        {
                            // measureHasAttribute records whether any collected pasted attributes
                            // already has a clef.
                            bool measureHasAttribute = false;
                            foreach (attributes att in listAttInit)
                            {
                                if (att.clef != null && att.clef.Length != 0)
                                {
                                    measureHasAttribute = true;
                                }
                            }
                            //Atualiza a clef do AttributeTrackCopied para o primeiro compasso que vier antes
                            if (measureIndex == 0 && !measureHasAttribute)
                            {
                                // The target clef is copied only for the first pasted measure and
                                // only when no collected attributes already has a clef; pasted
                                // clefs are not overwritten here.
                                listAttInit[0].clef = attributeTrackCopied.clef;
                            }
                        }

                        //Atualiza key
                        if (attributeTrackCopied.key != null)
                        {
                            // measureHasAttribute can become true only for plain pastes, since the
                            // notation-paste branch clears pasted keys instead.
                            bool measureHasAttribute = false;
                            foreach (attributes att in listAttInit)
                            {
                                if (att.key != null && att.key.Length != 0)
                                {
                                    // For notation paste every pasted key before the first note is
                                    // cleared, so the target's key written into listAttInit[0]
                                    // below is the one left.
                                    if (isNotationPasteVal)
                                    {
                                        att.key = null;
                                    }
                                    else
                                    {
                                        measureHasAttribute = true;
                                    }
                                }
                            }

                            //Atualiza a Key do AttributeTrackCopied para o primeiro compasso e voz que vier antes
                            if (isNotationPasteVal || measureIndex == 0 && !measureHasAttribute)
                            {
                                // && binds tighter than ||, so the condition reads
                                // isNotationPasteVal || (measureIndex == 0 &&
                                // !measureHasAttribute). Example: notation paste of measure 3
                                // copies the target key, a plain paste of measure 3 does not, and
                                // a plain paste of measure 0 copies it only when no pasted key was
                                // found.
                                listAttInit[0].key = attributeTrackCopied.key;
                            }
                        }

                        //Atualiza time
                        if (attributeTrackCopied.time != null)
                        {
                            // Times follow the same rule as keys: notation paste clears pasted
                            // times and takes the target's; a plain paste takes it only in measure
                            // 0 when no pasted time exists.
                            bool measureHasAttribute = false;
                            foreach (attributes att in listAttInit)
                            {
                                if (att.time != null && att.time.Length != 0)
                                {
                                    if (isNotationPasteVal)
                                    {
                                        att.time = null;
                                    }
                                    else
                                    {
                                        measureHasAttribute = true;
                                    }
                                }
                            }

                            //Atualiza o time do AttributeTrackCopied para o primeiro compasso e voz que vier antes
                            if (isNotationPasteVal || measureIndex == 0 && !measureHasAttribute)
                            {
                                listAttInit[0].time = attributeTrackCopied.time;
                            }
                        }

                        // Divisions, staves, staff details and transpose come from the target only
                        // for the first pasted measure and only for fields the target sets; later
                        // measures keep the pasted values.
                        if (measureIndex == 0)
                        {
                            //Atualiza divisions
                            if (attributeTrackCopied.divisionsSpecified)
                            {
                                listAttInit[0].divisions = attributeTrackCopied.divisions;
                            }

                            //Atualiza staves
                            if (attributeTrackCopied.staves != null)
                            {
                                listAttInit[0].staves = attributeTrackCopied.staves;
                            }

                            //Atualiza staffdetails
                            if (attributeTrackCopied.staffdetails != null)
                            {
                                listAttInit[0].staffdetails = attributeTrackCopied.staffdetails;
                            }
                            //Atualiza transpose
                            if (attributeTrackCopied.transpose != null)
                            {
                                listAttInit[0].transpose = attributeTrackCopied.transpose;
                            }
                        }
                    }
                }
                //Caso encontre uma nota dos itens da track inicial, para a busca
                if (item.GetType() == typeof(note))
                {
                    // Only attributes ahead of the target's first note are merged; the break ends
                    // the pass there.
                    break;
                }
            }
            //Adiciona a barline final caso isNotationPasteVal true
            if (isNotationPasteVal)
            {
                // Finds the index of the first note in the merged items; with no note the loop
                // leaves the last index, or 0 for an empty list. Example: attributes, note, note
                // gives 1.
                int measureColidedFirstNote = 0;
                for (int i = 0; i < itemsStaff.Count; i++)
                {
                    measureColidedFirstNote = i;
                    object objToInsert = itemsStaff[i];

                    if (objToInsert.GetType() == typeof(note))
                    {
                        break;
                    }
                }

                //Percorre a itemsStaffStart a procura de barline
                for (int i = 0; i < itemsStaffStart.Count; i++)
                {
                    object objInsert = itemsStaffStart[i];
                    if (objInsert.GetType() == typeof(barline))
                    {
                        barline barlineInsert = (barline)objInsert;
                        // Left barlines from the target measure go just before the first pasted
                        // note, after the leading attributes; a barline with any other location is
                        // appended at the end.
                        if (barlineInsert.location == rightleftmiddle.left)
                        {
                            // Inserting several left barlines at the same index puts each later
                            // one ahead of the earlier ones.
                            itemsStaff.Insert(measureColidedFirstNote, barlineInsert);
                        }
                        else
                        {
                            itemsStaff.Add(barlineInsert);
                        }
                    }
                }
            }
            // measureFromStaff.Items is not reassigned here, though attributes objects referenced
            // from it are changed in place through listAttInit.
            return itemsStaff;
        }

        /// <summary>
        /// Verifica se o pastePerNotation pode ser colado
        /// </summary>
        private bool isNotationPaste(List<scorepartwisePart> completeParts, List<scorepartwisePart> showableParts, int indexTrackStart, int indexStaffStart)
        {
            //Paste por notação somente pode ocorra se somente se mantém os mesmos parts
            if (completeParts.Count == showableParts.Count && indexTrackStart == 0 && indexStaffStart == 1)
            {
                // Notation paste is considered only when every part is shown and the paste begins
                // at track 0, staff 1; in any other case the method falls through to return true.
                int countStaffs = 0;
                foreach (scorepartwisePart part in completeParts)
                {
                    // countStaffs totals the staffs over all parts, for example 3 for parts with 2
                    // and 1 staffs, and the copied data must hold at least that many staff
                    // entries.
                    countStaffs += part.staffs;
                }
                if (itemsFromMeasureCopied != null && itemsFromMeasureCopied.Count >= countStaffs)
                {
                    int indexTrack = indexTrackStart;
                    // indexStaff becomes 0-based here, while indexStaffStart is 1-based.
                    int indexStaff = indexStaffStart - 1;

                    for (int m = 0; m < itemsFromMeasureCopied.Count; m++)
                    {
                        // itemsFromMeasureCopied, clefsFromItems and clefsFromItemsStaffLines are
                        // read with the same index m, so entry m of each refers to the same copied
                        // staff.
                        scorepartwisePart part = completeParts[indexTrack];
                        //Identifica os clefs da track que será colada.
                        //O clef passado é o primeiro clef da track que
                        //será colada na notação
                        clef clefCopied = clefsFromItems[m];
                        //Número de linhas do staff que será colado
                        int lineCopied = clefsFromItemsStaffLines[m];

                        //Identifica o primeiro clef da track desse measure
                        clef clefComp = getFirstClef(part, indexStaff);
                        //Número de linhas do staff do compasso
                        int lineComp = getStaffLines(part, indexStaff);
                        //Identifica se a track que será colada
                        //é do mesmo tipo da track disponível na notação colada.
                        //Ex: Caso em uma posição tenha que ser colado um teclado e lá já 
                        //esteja agrupado algo do tipo percussão então o paste in notation
                        //não é possível realizar.
                        if (!isSameTypeOfClef(clefCopied, clefComp, lineCopied, lineComp))
                        {
                            // A single target staff whose clef type doesn't match its copied staff
                            // ends the check with true; isSameTypeOfClef defines what counts as a
                            // match.
                            return true;
                        }

                        // Walks target staffs in order, rolling to the next part after its last
                        // staff. Example with parts of 2 and 1 staffs: m = 0 maps to part 0 staff
                        // 0, m = 1 to part 0 staff 1, m = 2 to part 1 staff 0, after which
                        // indexTrack reaches 2 and the loop stops.
                        indexStaff++;
                        if (indexStaff >= part.staffs)
                        {
                            indexTrack++;
                            indexStaff = 0;
                        }
                        // completeParts is indexed while showableParts.Count bounds the loop; the
                        // first condition above makes the two counts equal.
                        if (indexTrack >= showableParts.Count) break;
                    }
                    // false is returned only when every visited target staff matched its copied
                    // staff by clef type.
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Retorna true caso o clef0 e o clef1 sejam do mesmo tipo;
        /// Verifica se os dois são clefs especiais e se possuem o mesmo número de linhas
        /// Ex: clef0 TAB de 6 linhas e clef1 TAB de 4 linhas.
        /// Como os dois são TAB e com números de linhas diferentes essa função retorna falso.
        /// Ex: clef0 F e clef1 G.
        /// Como nenhum dos dois é especial essa função retorna true.
        /// OBS.: Essa função somente pode ser utilizada para translação entre staffs na notação
        /// </summary>
        private bool isSameTypeOfClef(clef clef0, clef clef1, int lines0, int lines1)
        {
            // Percussion and TAB staffs match only another staff of the same sign with the same
            // line count; two staffs that are neither percussion nor TAB match regardless of sign
            // or lines.
            if (clef0.sign == clefsign.percussion && clef1.sign == clefsign.percussion)
            {
                if (lines0 == lines1)
                {
                    return true;
                }
            }
            else if (clef0.sign == clefsign.TAB && clef1.sign == clefsign.TAB)
            {
                if (lines0 == lines1)
                {
                    return true;
                }
            }
            else if (clef0.sign != clefsign.percussion && clef1.sign != clefsign.percussion
            && clef0.sign != clefsign.TAB && clef1.sign != clefsign.TAB)
            {
                return true;
            }
            // Any mix of a special and an ordinary sign, percussion against TAB, or special signs
            // with different line counts returns false.
            return false;
        }

        /// <summary>
        /// Clona todos os itens de uma lista
        /// </summary>
        private List<object> cloneList(List<object> items)
        {
            List<object> cloned = new List<object>();
            foreach (object obj in items)
            {
                // Each item must implement Clonable, otherwise the cast throws
                // InvalidCastException; the returned list holds the clones in the original order.
                Clonable clonable = (Clonable)obj;
                cloned.Add(clonable.Clone());
            }
            return cloned;
        }

        /// <summary>
        /// Atualiza os staff dos items do measureCopied para o staff selecionado
        /// </summary>
        private void updateStaff(int indexStaff, scorepartwisePartMeasure measureCopied)
        {
            if (measureCopied.Items != null)
            {
                // Notes, directions, harmonies and clefs inside attributes are renumbered; any
                // other item type, such as a backup, is left unchanged.
                foreach (object obj in measureCopied.Items)
                {
                    if (obj.GetType() == typeof(note))
                    {
                        note n = (note)obj;
                        // Staff numbers are 1-based, so index 0 becomes staff "1".
                        n.staff = ((indexStaff + 1).ToString());
                        // Voices are packed four per staff: (voice - 1) % 4 keeps the voice's slot
                        // from 0 to 3, and the staff offset is added back.
                        int indexVoiceNaT = (n.getVoice() - 1) % 4;
                        // Example: voice 6 moved to indexStaff 0 becomes 0 * 4 + 1 + 1 = 2, and
                        // voice 1 moved to indexStaff 2 becomes 2 * 4 + 0 + 1 = 9.
                        int value = (indexStaff * 4) + indexVoiceNaT + 1;
                        n.voice = value.ToString();
                    }
                    else if (obj.GetType() == typeof(direction))
                    {
                        direction direction = (direction)obj;
                        direction.staff = ((indexStaff + 1).ToString());
                    }
                    else if (obj.GetType() == typeof(harmony))
                    {
                        harmony harmony = (harmony)obj;
                        harmony.staff = ((indexStaff + 1).ToString());
                    }
                    else if (obj.GetType() == typeof(attributes))
                    {
                        attributes attribute = (attributes)obj;
                        if (attribute.clef != null)
                        {
                            foreach (clef clefItem in attribute.clef)
                            {
                                // Clefs inside attributes carry their own number, which is set to
                                // the same 1-based staff as the notes.
                                clefItem.number = ((indexStaff + 1).ToString());
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mixa os items dos measureStaff que forem pertencer a um único staff
        /// </summary>
        private object[] getMixedItems(List<scorepartwisePartMeasure> measuresStaff)
        {
            // Staff measures are concatenated into one item list; after each measure but the last
            // a backup rewinds time to the measure start, so the next staff's items begin at the
            // same point.
            List<object> mixedItems = new List<object>();

            for (int m = 0; m < measuresStaff.Count; m++)
            {
                scorepartwisePartMeasure measure = measuresStaff[m];
                if (measure.Items != null)
                {
                    // curItemsDuration is the net time advanced by this measure's items:
                    // non-grace, non-chord notes and forwards add, backups subtract, and chord and
                    // grace notes don't move it.
                    decimal curItemsDuration = 0;
                    foreach (object item in measure.Items)
                    {
                        if (item.GetType() == typeof(note))
                        {
                            note n = (note)item;
                            if (!n.isGraceNote() && !n.hasChord())
                            {
                                curItemsDuration += (decimal)n.getDuration();
                            }
                        }
                        if (item.GetType() == typeof(backup))
                        {
                            backup bp = (backup)item;
                            curItemsDuration -= bp.duration;
                        }
                        if (item.GetType() == typeof(forward))
                        {
                            forward fw = (forward)item;
                            curItemsDuration += fw.duration;
                        }
                        mixedItems.Add(item);
                    }
                    // No backup follows the last measure, and a measure with null Items adds
                    // neither items nor a backup.
                    if (m + 1 < measuresStaff.Count)
                    {
                        backup backup = new backup();
                        // The absolute value keeps the backup duration non-negative. Example: four
                        // notes of duration 1 with no backup give 4, so a backup of 4 is inserted
                        // before the next staff's items.
                        backup.duration = Math.Abs(curItemsDuration);
                        mixedItems.Add(backup);
                    }
                }
            }
            return mixedItems.ToArray();
        }

        /// <summary>
        /// Registra as operações realizadas pelo cursor position
        /// para realizar operações de undo e redo
        /// </summary>
        public void saveUndoRedoOperations()
        {
            // A null or empty cache records nothing and leaves the buttons and save icon as they
            // are.
            if (undoRedoActionsCache != null && undoRedoActionsCache.Count > 0)
            {
                // Saving a new batch after some undos discards every batch after indexUndoRedo, so
                // redo history is lost as soon as a new edit is recorded.
                int i = indexUndoRedo + 1;
                while (i < undoRedoActionsAllMeasures.Count)
                {
                    undoRedoActionsAllMeasures.RemoveAt(i);
                }
                // The history is trimmed from the oldest end to 40 entries before the new batch is
                // appended, so it holds at most 41; indexUndoRedo is decremented per removal to
                // keep pointing at the same batch.
                while (undoRedoActionsAllMeasures.Count > 40)
                {
                    undoRedoActionsAllMeasures.RemoveAt(0);
                    indexUndoRedo--;
                }
                // The cache list itself is stored, and indexUndoRedo then points at it as the
                // latest applied batch.
                undoRedoActionsAllMeasures.Add(undoRedoActionsCache);
                indexUndoRedo++;
                // A fresh list replaces the cache, so later edits append to a new batch and leave
                // the stored one unchanged.
                undoRedoActionsCache = new List<UndoRedoAction>();
                scoreViewer.getScoreScreen().onUIUndoRedoButtonsUpdate();
                // The save icon is updated with false after every recorded batch.
                scoreViewer.getScoreScreen().updateSaveFileIcon(false);
            }
        }

        /// <summary>
        /// Desfaz a última operação realizada
        /// </summary>
        public void undoOperation()
        {
            // indexUndoRedo of -1 means no applied batch remains, and the call does nothing.
            if (indexUndoRedo >= 0)
            {
                List<UndoRedoAction> undoRedoActions = undoRedoActionsAllMeasures[indexUndoRedo];
                // Actions are undone last to first, so each change is reverted on the state it was
                // applied to.
                for (int i = undoRedoActions.Count - 1; i >= 0; i--)
                {
                    UndoRedoAction action = undoRedoActions[i];
                    action.ObjToModify.Undo(action);
                }
                updateGraphicData();
                // The index is decremented after the graphics update, before measure numbers are
                // rewritten from the restored score.
                indexUndoRedo--;
                dataWriter.rewriteMeasureNumbers(scoreViewer.getScore());
                scoreViewer.getScoreScreen().onUIUndoRedoButtonsUpdate();
            }
        }

        /// <summary>
        /// Refaz a última operação desfeita
        /// </summary>
        public void redoOperation()
        {
            if (indexUndoRedo < undoRedoActionsAllMeasures.Count - 1)
            {
                // Redo first advances the index to the next stored batch, then replays its actions
                // in recorded order.
                indexUndoRedo++;
                List<UndoRedoAction> undoRedoActions = undoRedoActionsAllMeasures[indexUndoRedo];
                for (int i = 0; i < undoRedoActions.Count; i++)
                {
                    UndoRedoAction action = undoRedoActions[i];
                    action.ObjToModify.Redo(action);
                }
                updateGraphicData();
            }
            // Measure numbers are rewritten and the buttons updated even when there was nothing to
            // redo.
            dataWriter.rewriteMeasureNumbers(scoreViewer.getScore());
            scoreViewer.getScoreScreen().onUIUndoRedoButtonsUpdate();
        }

        /// <summary>
        /// Retorna true caso já tenha sido feita a operação limite do undo,
        /// ou seja, não tem mais operações do que desfazer.
        /// </summary>
        public bool isLimitUndo()
        {
            // -1 is the state with no applied batch, as after undoing every stored batch.
            if (indexUndoRedo == -1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Retorna true caso já tenha sido feita a operação limite do redo,
        /// ou seja, não tem mais operações do que refazer.
        /// </summary>
        public bool isLimitRedo()
        {
            // True when indexUndoRedo is at or past the last stored batch, which includes an empty
            // history where Count - 1 is -1.
            if (indexUndoRedo >= undoRedoActionsAllMeasures.Count - 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Realiza um transpose de uma oitava para as notas no cursorposition selecionado
        /// Lembrete: Para compassos compostos a transposição não funciona porque o
        /// MusicXML para esses tipos de compassos incrementa apenas no primeiro staff a nota.
        /// Ex: Clef G e Clef G de 8. Para uma determinada posição antes o g/Clef G indicava
        /// a linha 1 da clave e agora com a clef de 8 ele incicará a linha 3.
        /// Mas como a clef de 8 está no segundo staff, apenas essa posição será considerada pelo MusicXML.
        /// Ou seja, o editor não funciona com essa configuração.
        /// </summary>
        private void transposeOctave(CursorPosition cursorPositionDown, CursorPosition cursorPositionUp)
        {
            // These two lists are kept in parallel: entry k of each is the stop and start note of
            // one tie that may have to be removed after transposition.
            List<note> notesTieStopToBeRemoved = new List<note>();
            List<note> notesTieStartToBeRemoved = new List<note>();
            // Measures from the lower to the upper cursor are visited in the lower cursor's track;
            // only the first and last measure take item bounds from the cursors, the upper bound
            // being exclusive.
            for (int m = cursorPositionDown.IndexMeasure; m <= cursorPositionUp.IndexMeasure; m++)
            {
                scorepartwisePartMeasure measure = scoreViewer.getScore().part[cursorPositionDown.IndexTrack].measure[m];
                List<object> itemsStaff = new List<object>(measure.Items);
                int beginIndex = 0;
                int endIndex = itemsStaff.Count;
                if (m == cursorPositionDown.IndexMeasure)
                {
                    beginIndex = cursorPositionDown.VoicePositions[getVoiceIndex(cursorPositionDown)].StartIndexNote;
                }
                // In the last measure the scan stops before the note at the upper cursor's start
                // index.
                if (m == cursorPositionUp.IndexMeasure)
                {
                    endIndex = cursorPositionUp.VoicePositions[getVoiceIndex(cursorPositionUp)].StartIndexNote;
                }
                int octavesCount = 0;
                // notationSelected values 3, 4, 5 and 6 give +1, +2, -1 and -2 octaves; any other
                // value leaves octavesCount 0, so the octave is rewritten with its current value.
                if (notationSelected == 3)
                {
                    octavesCount = 1;
                }
                if (notationSelected == 4)
                {
                    octavesCount = 2;
                }
                if (notationSelected == 5)
                {
                    octavesCount = -1;
                }
                if (notationSelected == 6)
                {
                    octavesCount = -2;
                }
                //Percorre os itens do compasso
                for (int i = beginIndex; i < endIndex; i++)
                {
                    object item = itemsStaff[i];
                    if (item.GetType() == typeof(note))
                    {
                        note n = (note)item;
                        //Para caso esteja percorrendo outro staff da clef F/G
                        if (n.getStaffN() == cursorPositionDown.Staff)
                        {
                            // Only notes on the lower cursor's staff are changed, and notes whose
                            // getPitch is null are skipped.
                            pitch nPitch = n.getPitch();
                            if (nPitch != null)
                            {
                                // A tie stop whose pair is already listed means both tie ends lie
                                // in the selection and move by the same octaves, so the pair is
                                // dropped and the tie kept; otherwise the start note is looked up
                                // and the pair listed.
                                if (dataReader.containsTie(n, startstopcontinue.stop))
                                {
                                    int indexTieEnd = notesTieStopToBeRemoved.IndexOf(n);
                                    if (indexTieEnd >= 0)
                                    {
                                        notesTieStopToBeRemoved.RemoveAt(indexTieEnd);
                                        notesTieStartToBeRemoved.RemoveAt(indexTieEnd);
                                    }
                                    else
                                    {
                                        note nStart = getNoteStartTie(cursorPositionDown.IndexTrack, m, n);
                                        if (nStart != null)
                                        {
                                            notesTieStopToBeRemoved.Add(n);
                                            notesTieStartToBeRemoved.Add(nStart);
                                        }
                                    }
                                }
                                // A tie start in the selection lists its stop note; if that stop
                                // is reached later, the branch above removes the pair again.
                                // Example: a tie fully inside the range is added here and
                                // cancelled at its stop, while a tie whose stop lies past the
                                // range stays listed.
                                if (dataReader.containsTie(n, startstopcontinue.start))
                                {
                                    note noteStopFound = getNoteStopTie(cursorPositionDown.IndexTrack, m, n);
                                    if (noteStopFound != null)
                                    {
                                        notesTieStopToBeRemoved.Add(noteStopFound);
                                        notesTieStartToBeRemoved.Add(n);
                                    }
                                }

                                // The pitch is cloned and the clone's octave changed through Edit,
                                // so the change is logged in the undo cache before setPitch gives
                                // the note the new pitch.
                                pitch newPitch = (pitch)nPitch.Clone();
                                int valueOctave = int.Parse(newPitch.octave) + (octavesCount);
                                newPitch.Edit("octave", valueOctave.ToString(), undoRedoActionsCache);
                                dataWriter.setPitch(n, newPitch, undoRedoActionsCache);
                            }
                        }
                    }
                }
            }
            // Pairs left in the lists are ties with one end outside the selection; both ends are
            // removed through dataWriter with the undo cache, since only one end changed octave.
            for (int i = 0; i < notesTieStopToBeRemoved.Count; i++)
            {
                note noteTieStart = notesTieStartToBeRemoved[i];
                note noteTieStop = notesTieStopToBeRemoved[i];
                dataWriter.removeNoteTie(noteTieStart, startstopcontinue.start, undoRedoActionsCache);
                dataWriter.removeNoteTie(noteTieStop, startstopcontinue.stop, undoRedoActionsCache);
            }
        }

        /// <summary>
        /// Cria um tuplet em cursorPositionDown realizando operações no edit.
        /// Transforma unidadesCount notas para n dessas unidades e preenche as notas faltantes
        /// com rests
        /// </summary>
        private void addTuplet(CursorPosition cursorPositionDown, int actualNotes, int normalNotes)
        {
            // Nothing is changed unless the first actualNotes counted notes share one duration, as
            // checked by notesTupletEqualDuration.
            if (notesTupletEqualDuration(cursorPositionDown, actualNotes))
            {
                int noteCount = 0;
                decimal sumDuration = 0;
                // A track or measure index out of range leaves the score unchanged.
                if (cursorPositionDown.IndexTrack < scoreViewer.getScore().part.Length && cursorPositionDown.IndexTrack >= 0)
                {
                    scorepartwisePart curPart = scoreViewer.getScore().part[cursorPositionDown.IndexTrack];
                    if (cursorPositionDown.IndexMeasure < curPart.measure.Length && cursorPositionDown.IndexMeasure >= 0)
                    {
                        scorepartwisePartMeasure measure = curPart.measure[cursorPositionDown.IndexMeasure];
                        List<object> itemsStaff = new List<object>(measure.Items);
                        //Identifica o staff n de todas as notas na medida
                        int curStaffN = -1;
                        VoicePosition voicePosition = cursorPositionDown.VoicePositions[getVoiceIndex(cursorPositionDown)];
                        //Altera o timemodification e as notations das 3 notas
                        for (int i = voicePosition.StartIndexNote; i < itemsStaff.Count; i++)
                        {
                            // Counting starts at the voice position's first note and covers notes
                            // that are neither chord members nor grace notes, on the staff of the
                            // first counted note.
                            object item = itemsStaff[i];
                            if (item.GetType() == typeof(note))
                            {
                                note n = (note)item;
                                if (!n.hasChord() && !n.isGraceNote())
                                {
                                    if (curStaffN == -1)
                                    {
                                        curStaffN = n.getStaffN();
                                    }
                                    //Verifica se não chegou em um staff diferente
                                    if (curStaffN == n.getStaffN())
                                    {
                                        noteCount++;
                                        // Counting past actualNotes ends the scan before the extra
                                        // note is changed; with fewer than actualNotes notes, no
                                        // tuplet stop is written.
                                        if (noteCount > actualNotes)
                                        {
                                            break;
                                        }
                                        //Coloca a notação primeira nota do tuple
                                        if (noteCount == 1)
                                        {
                                            // Existing notations are kept; a new notations element
                                            // holding only the tuplet start is appended, and the
                                            // whole array is set through Edit so it can be undone.
                                            List<notations> notationsArr = new List<notations>();
                                            if (n.notations != null)
                                            {
                                                notationsArr = new List<notations>(n.notations);
                                            }
                                            notations notat = new notations();
                                            notat.Items = new object[1];
                                            notat.Items[0] = dataWriter.createTupletStart(yesno.yes);
                                            notationsArr.Add(notat);
                                            n.Edit("notations", notationsArr.ToArray(), undoRedoActionsCache);
                                        }
                                        //Coloca a notação na última nota do tuple
                                        if (noteCount == actualNotes)
                                        {
                                            // The last counted note gets a tuplet stop the same
                                            // way; with actualNotes 1 the same note receives both
                                            // start and stop.
                                            List<notations> notationsArr = new List<notations>();
                                            if (n.notations != null)
                                            {
                                                notationsArr = new List<notations>(n.notations);
                                            }
                                            notations notat = new notations();
                                            notat.Items = new object[1];
                                            notat.Items[0] = dataWriter.createTupletStop();
                                            notationsArr.Add(notat);
                                            n.Edit("notations", notationsArr.ToArray(), undoRedoActionsCache);
                                        }
                                    }
                                }
                                // Reaching a note on another staff ends the scan, so the changes
                                // never cross into another staff.
                                if (curStaffN != -1 && n.getStaffN() != curStaffN)
                                {
                                    break;
                                }
                                // Each note reached, chord and grace notes included, is shortened
                                // to normalNotes/actualNotes of its duration and given the time
                                // modification. Example for a triplet with actualNotes 3 and
                                // normalNotes 2: three notes of duration 3 become 2 each, freeing
                                // 3, and sumDuration keeps the last note's original 3.
                                sumDuration = (decimal)n.getDuration();
                                dataWriter.setDuration(n, (decimal)normalNotes * ((decimal)n.getDuration()) /
                                    (decimal)actualNotes, undoRedoActionsCache);
                                n.Edit("timemodification", dataWriter.createTimeModification(actualNotes, normalNotes), undoRedoActionsCache);
                            }
                        }
                        //Cria nova nota na quantidade de rests a ser colocar
                        note newRest = dataWriter.createNoteRest(voicePosition.Voice);
                        // The rest takes sumDuration, the last processed note's original duration,
                        // and is appended at the end of the measure's items rather than at the
                        // tuplet's position; its duration is set without the undo cache, while the
                        // Items edit below is logged.
                        dataWriter.setDuration(newRest, sumDuration, null);
                        itemsStaff.Add(newRest);
                        // Replacing Items through Edit records the appended rest with the rest of
                        // this batch.
                        measure.Edit("Items", itemsStaff.ToArray(), undoRedoActionsCache);
                    }
                }
            }
        }

        /// <summary>
        /// Verifica se a o intervalo de notas Voice em CursorPositionDown tem todas as notas com a mesma duration
        /// OBS.: O Standard do MusicXML estipula que durante o n-plet o somatório das notas seja fixo
        /// </summary>
        private bool notesTupletEqualDuration(CursorPosition cursorPositionDown, int actualNotes)
        {
            // sumDuration holds the first counted note's duration, the reference each later note
            // is compared with.
            int noteCount = 0;
            decimal sumDuration = 0;
            if (cursorPositionDown.IndexTrack < scoreViewer.getScore().part.Length && cursorPositionDown.IndexTrack >= 0)
            {
                scorepartwisePart curPart = scoreViewer.getScore().part[cursorPositionDown.IndexTrack];
                if (cursorPositionDown.IndexMeasure < curPart.measure.Length && cursorPositionDown.IndexMeasure >= 0)
                {
                    scorepartwisePartMeasure measure = curPart.measure[cursorPositionDown.IndexMeasure];
                    List<object> itemsStaff = new List<object>(measure.Items);
                    //Identifica o staff n de todas as notas na medida
                    int curStaffN = -1;
                    // Uses the same start index and note filter as addTuplet, but notes on other
                    // staffs are skipped rather than ending the scan.
                    for (int i = cursorPositionDown.VoicePositions[getVoiceIndex(cursorPositionDown)].StartIndexNote; i < itemsStaff.Count; i++)
                    {
                        object item = itemsStaff[i];
                        if (item.GetType() == typeof(note))
                        {
                            note n = (note)item;
                            if (!n.hasChord() && !n.isGraceNote())
                            {
                                if (curStaffN == -1)
                                {
                                    curStaffN = n.getStaffN();
                                }
                                //Verifica se não chegou em um staff diferente
                                if (curStaffN == n.getStaffN())
                                {
                                    noteCount++;
                                    if (noteCount > actualNotes)
                                    {
                                        break;
                                    }
                                    if (noteCount == 1)
                                    {
                                        sumDuration = ((decimal)n.getDuration());
                                    }
                                    //caso encontre alguma nota com uma duration diferente da primeira
                                    //então esse tipo de n-plet não será criado
                                    if (sumDuration != ((decimal)n.getDuration()))
                                    {
                                        // Example: for a triplet on notes with durations 2, 2, 1
                                        // the third note differs and false is returned; 2, 2, 2
                                        // passes.
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // true is also returned when the track or measure index is out of range or fewer than
            // actualNotes notes exist.
            return true;
        }

        /// <summary>
        /// Adiciona um tie stop no primeiro item nota capaz de receber um tie
        /// a partir da posição cursorPositionUp
        /// </summary>
        private bool addTieStop(CursorPosition cursorPositionUp, note noteTieStart)
        {
            bool added = false;
            int countMeasures = scoreViewer.getScore().part[cursorPositionUp.IndexTrack].measure.Length;
            // Searches forward from the upper cursor's measure to the end of the part and stops at
            // the first note canNotesBeTied accepts; that one note gets a tie stop.
            for (int m = cursorPositionUp.IndexMeasure; m < countMeasures; m++)
            {
                scorepartwisePartMeasure measure = scoreViewer.getScore().part[cursorPositionUp.IndexTrack].measure[m];
                List<object> itemsStaff = new List<object>(measure.Items);
                int beginIndex = 0;
                if (m == cursorPositionUp.IndexMeasure)
                {
                    // In the first measure the search starts just after noteTieStart; if that note
                    // is not in this measure, IndexOf gives -1 and the search starts at 0. Later
                    // measures are searched from their first item.
                    beginIndex = itemsStaff.IndexOf(noteTieStart) + 1;
                }
                for (int i = beginIndex; i < itemsStaff.Count; i++)
                {
                    object item = itemsStaff[i];
                    if (item.GetType() == typeof(note))
                    {
                        note n = (note)item;
                        if (dataReader.canNotesBeTied(noteTieStart, n))
                        {
                            dataWriter.AddNoteTie(n, startstopcontinue.stop, undoRedoActionsCache);
                            added = true;
                            break;
                        }
                    }
                }
                if (added) break;
            }
            // false means no later note in the part could be tied and nothing was changed.
            return added;
        }

        /// <summary>
        /// Retorna o objeto da clef selecionada na janela de clefs
        /// </summary>
        private clef getClefObjectSelected()
        {
            // clefSelected is the index chosen in the clef window; each branch builds a new clef
            // with argument 1. Indexes 10 and 11, and any value not listed, return null.
            if (clefSelected == 0)
            {
                return dataWriter.createGClef(1);
            }
            else if (clefSelected == 1)
            {
                return dataWriter.createGClef1(1);
            }
            else if (clefSelected == 2)
            {
                return dataWriter.createCClef(1);
            }
            else if (clefSelected == 3)
            {
                return dataWriter.createCClef2(1);
            }
            else if (clefSelected == 4)
            {
                return dataWriter.createCClef3(1);
            }
            else if (clefSelected == 5)
            {
                return dataWriter.createCClef4(1);
            }
            else if (clefSelected == 6)
            {
                return dataWriter.createCClef5(1);
            }
            else if (clefSelected == 7)
            {
                return dataWriter.createFClef(1);
            }
            else if (clefSelected == 8)
            {
                return dataWriter.createFClef3(1);
            }
            else if (clefSelected == 9)
            {
                return dataWriter.createFClef5(1);
            }
            else if (clefSelected == 12)
            {
                clef clef = dataWriter.createGClef(1);
                // Indexes 12 to 19 reuse the plain G and F factories and set clefoctavechange, a
                // string field, to 1, 2, -1 or -2.
                clef.clefoctavechange = "1";
                return clef;
            }
            else if (clefSelected == 13)
            {
                clef clef = dataWriter.createGClef(1);
                clef.clefoctavechange = "2";
                return clef;
            }
            else if (clefSelected == 14)
            {
                clef clef = dataWriter.createGClef(1);
                clef.clefoctavechange = "-1";
                return clef;
            }
            else if (clefSelected == 15)
            {
                clef clef = dataWriter.createGClef(1);
                clef.clefoctavechange = "-2";
                return clef;
            }
            else if (clefSelected == 16)
            {
                clef clef = dataWriter.createFClef(1);
                clef.clefoctavechange = "1";
                return clef;
            }
            else if (clefSelected == 17)
            {
                clef clef = dataWriter.createFClef(1);
                clef.clefoctavechange = "2";
                return clef;
            }
            else if (clefSelected == 18)
            {
                clef clef = dataWriter.createFClef(1);
                clef.clefoctavechange = "-1";
                return clef;
            }
            else if (clefSelected == 19)
            {
                clef clef = dataWriter.createFClef(1);
                clef.clefoctavechange = "-2";
                return clef;
            }
            return null;
        }

        /// <summary>
        /// Retorna o objeto do time pelo index do time no window
        /// </summary>
        public time getTime(int timeIndex)
        {
            // timeIndex follows the time window: 0 to 8 build 2/4, 3/4, 4/4, 5/4, 6/4, 3/8, 6/8,
            // 9/8 and 12/8; 9 and 10 are 4/4 with the common or cut symbol; any other index
            // returns null.
            if (timeIndex == 0)
            {
                return dataWriter.createTime(2, 4);
            }
            else if (timeIndex == 1)
            {
                return dataWriter.createTime(3, 4);
            }
            else if (timeIndex == 2)
            {
                return dataWriter.createTime(4, 4);
            }
            else if (timeIndex == 3)
            {
                return dataWriter.createTime(5, 4);
            }
            else if (timeIndex == 4)
            {
                return dataWriter.createTime(6, 4);
            }
            else if (timeIndex == 5)
            {
                return dataWriter.createTime(3, 8);
            }
            else if (timeIndex == 6)
            {
                return dataWriter.createTime(6, 8);
            }
            else if (timeIndex == 7)
            {
                return dataWriter.createTime(9, 8);
            }
            else if (timeIndex == 8)
            {
                return dataWriter.createTime(12, 8);
            }
            else if (timeIndex == 9)
            {
                time time = dataWriter.createTime(4, 4);
                time.symbol = timesymbol.common;
                return time;
            }
            else if (timeIndex == 10)
            {
                time time = dataWriter.createTime(4, 4);
                time.symbol = timesymbol.cut;
                return time;
            }
            return null;
        }

        /// <summary>
        /// Atualiza o score no viewer para atualizar a parte gráfica.
        /// </summary>
        public void updateGraphicData()
        {
            // The current score object is handed back to the viewer; undo and redo call this after
            // changing the model.
            scoreViewer.setScore(scoreViewer.getScore());
        }

        /// <summary>
        /// Toca a determinada nota de percussão
        /// </summary>
        public void playNotePercussion(int notePercussion)
        {
            List<object> listNotes = new List<object>();

            // The MIDI number is turned into a pitch and then into an unpitched element; the
            // note's instrument id is "P1-I" followed by the same number.
            pitch p = dataWriter.midiPitchToMusicXMLPitch(notePercussion, true);
            unpitched u = dataWriter.pitchToUnpitched(p);
            note n = dataWriter.createNoteUnpitched(1, true, u, "P1-I" + notePercussion);
            listNotes.Add(n);

            // Played with fixed program, bank and channel values rather than ones read from a
            // part.
            playScoreInstant(listNotes, 1, 128, 10);
        }

        /// <summary>
        /// Toca as notas da posição do cursor com o instrumento da part
        /// </summary>
        public void playScoreInstant(CursorPosition cursorPosition)
        {
            scorepartwisePartMeasure measure = scoreViewer.getScore().part[cursorPosition.IndexTrack].measure[cursorPosition.IndexMeasure];
            // Program, bank and channel come from the part's entry in the score header, found by
            // the part id, so the notes are played with that part's settings; getListNotes picks
            // the notes for the cursor in the measure.
            scorepart thisPart = dataReader.getPartInHeader(scoreViewer.getScore(), scoreViewer.getScore().part[cursorPosition.IndexTrack].id);
            int instrumentProgram = dataReader.getMidiProgram(thisPart);
            int instrumentBank = dataReader.getMidiBank(thisPart);
            int instrumentChannel = dataReader.getMidiChannel(thisPart);
            playScoreInstant(getListNotes(cursorPosition, measure), instrumentProgram, instrumentBank, instrumentChannel);
        }
    }
}
