/*
 * Builds a fixed table of spoken-feedback phrases in nine languages and returns one set for a
 * requested culture. The constructor first loads the language resource and creates a binder for
 * localized display names. It then fills one AudioCues object per culture and appends each in
 * turn, so the en-US set always starts at index 0. Unit words are chosen from the current user's
 * Units value during construction and concatenated straight into the templates, so the finished
 * strings no longer depend on the user. Many templates keep composite-format slots such as {0},
 * {1} and {2} for later formatting. GetAudioCue matches a culture on its first two letters and
 * falls back to index 0 when nothing matches.
 */
using BravoLia.Commons.Models;
using BravoLia.Runner.Commons.Models.Proxies;
using MvvmCross.Localization;
using System.Collections.Generic;

namespace BravoLia.Runner.Commons.Models
{
    /// <summary>
    /// Derives from List&lt;AudioCues&gt;, so an instance is an ordinary mutable list that callers
    /// can index, enumerate or change. Entries are added only in the constructor here. GetAudioCue
    /// depends on index 0 existing and on list order to decide which entry wins.
    /// </summary>
    public class AudioCuesList : List<AudioCues>
    {
        /// <summary>
        /// Assigned once in the constructor and read only there, to look up each entry's
        /// DisplayName under the namespace "BravoLia.Commons.Resources" and type "Languages". No
        /// other member reads it after construction.
        /// </summary>
        private MvxLanguageBinder _textSource;

        /// <summary>
        /// Field initializers run before the constructor body, so the User is fetched from
        /// UserManager.Instance each time a list is built. Its Units value at that moment is baked
        /// into every unit-dependent string below. If Units changes later, an existing list keeps
        /// the old unit words, and only a newly constructed AudioCuesList picks up the change. If
        /// User is null, the first read of user.Units in the constructor throws
        /// NullReferenceException.
        /// </summary>
        User user = UserManager.Instance.User;

        /// <summary>
        /// Runs in a fixed order: load the resource, create the binder, then run nine blocks. Each
        /// block creates an AudioCues, assigns the same set of members (Name, DisplayName, the WAV_
        /// phrases, the Speak_ templates and the two arrays) and appends it with Add. Every block
        /// sets every member, so choosing a different language never leaves a member at its
        /// default. The order of the Add calls fixes each entry's index and the fallback used by
        /// GetAudioCue.
        /// </summary>
        public AudioCuesList()
        {
            // Called before any GetText lookup below, on every construction of a list rather than
            // once per process. The resource name "Languages" matches the type key passed to the
            // binder on the next line.
            TextLoader.Instance.LoadJsonFromResource("Languages.json", "Languages");

            // Both the resource namespace and the type key are fixed here, so every GetText call
            // in this constructor looks up an entry key inside the same "Languages" text set.
            _textSource = new MvxLanguageBinder("BravoLia.Commons.Resources", "Languages");

            // language originale
            AudioCues audioCue = new AudioCues();
            // The Name is a culture tag whose first two letters are all that GetAudioCue compares.
            // A Name must therefore be at least two characters long, and an entry can be reached
            // only if no earlier entry shares its prefix. This block is added first, so it becomes
            // this[0], the fallback for any unmatched culture.
            audioCue.Name = "en-US";
            // Unlike the spoken strings, the DisplayName comes from a binder lookup by key rather
            // than a literal, so its text can differ from the language of the cues it labels.
            audioCue.DisplayName = _textSource.GetText("String_English");
            // The WAV_ members hold complete phrases with no format slots, so they can be used as
            // they are.
            audioCue.WAV_ActivityResumed = "Activity resumed";
            audioCue.WAV_ActivityStarted = "Activity started";
            audioCue.WAV_ActivitySuspended = "Activity suspended";
            audioCue.WAV_ActivityTerminated = "Activity completed";
            audioCue.WAV_InvalidCommandVoiceDuringActivity = "This voice command is invalid command voice during an activity";
            audioCue.WAV_InvalidCommandVoice = "This voice command is supported only during an activity";
            audioCue.WAV_PleaseWait = "Please wait";
            // Only Units == 1 selects the metric word. Any other value, including 0 or 2, selects
            // the imperial one. For example, Units = 1 gives "kilometers" and Units = 0 gives
            // "miles". Every unit-dependent line in all nine blocks uses this same test.
            audioCue.Speak_KmMi = user.Units == 1 ? "kilometers" : "miles";
            audioCue.Speak_MetersYards = user.Units == 1 ? "meters" : "yards";
            // Takes two slots, {0} then {1}. The trailing space is part of the literal and is kept
            // in the output.
            audioCue.Speak_Distance = "distance {0} {1} ";
            audioCue.Speak_Time_Hours = "{0} hours";
            audioCue.Speak_Time_Seconds = "{0} seconds";
            // Takes three slots. Only the word "minutes" is literal, between {1} and {2}, so
            // whatever fills {0} and {2} must carry its own wording.
            audioCue.Speak_Time_Hours_Minutes_Seconds = "Time {0} {1} minutes {2}";
            // The unit suffix is concatenated now, not at format time. With Units = 1 the stored
            // template becomes "Average pace {0} {1} minutes {2} seconds per kilometer", and with
            // any other value it ends in "per mile". Only the three slots stay open.
            audioCue.Speak_AvgPace_Hours_Minutes_Seconds = "Average pace {0} {1} minutes {2} seconds per " + (user.Units == 1 ? "kilometer" : "mile");
            audioCue.Speak_CurrentPace_Hours_Minutes_Seconds = "Current pace {0} {1} minutes {2} seconds per " + (user.Units == 1 ? "kilometer" : "mile");
            // Speed templates append the plural unit word plus "per hour", whereas the pace
            // templates above append the singular unit after "per".
            audioCue.Speak_Speed = "Current speed {0} " + (user.Units == 1 ? "kilometers" : "miles") + " per hour";
            audioCue.Speak_AvgSpeed = "Average speed {0} " + (user.Units == 1 ? "kilometers" : "miles") + " per hour";
            audioCue.Speak_Current_HeartRate = "heart rate {0} beats per minute";
            // Altitude and total climb choose between meters and feet here, not the meters/yards
            // word stored in Speak_MetersYards.
            audioCue.Speak_Current_Altitude = "current altitude {0} " + (user.Units == 1 ? "meters" : "feet");
            audioCue.Speak_TotalClimb = "total climb {0} " + (user.Units == 1 ? "meters" : "feet");
            // "{0:0}" is a custom numeric format that rounds to a whole number. A numeric argument
            // of 172.6 renders as "173". An argument that does not implement IFormattable, such as
            // a string, is written unchanged and the format is ignored.
            audioCue.Speak_Current_Cadence = "current cadence {0:0}";
            audioCue.Speak_Total_Steps = "total steps {0}";
            // Has two slots with the unit word fixed between them. For example, with Units = 1 the
            // template reads "Next Interval {0} kilometers {1}".
            audioCue.Speak_IntervalTraining_DistanceBegin = "Next Interval {0} " + (user.Units == 1 ? "kilometers" : "miles") + " {1}";
            // Takes three slots and starts with a space. The distance and time "to go" templates
            // share identical wording in this block.
            audioCue.Speak_IntervalTraining_DistanceToGo = " {0} {1} remaining to complete the {2} interval";
            audioCue.Speak_IntervalTraining_TimeBegin = "Next Interval {0} {1} {2}";
            audioCue.Speak_IntervalTraining_TimeToGo = " {0} {1} remaining to complete the {2} interval";
            // The three target "to go" templates all begin with a literal space, which is kept
            // when they are formatted or joined to other text.
            audioCue.Speak_TargetDistanceToGo = " {0} {1} remaining to complete";
            audioCue.Speak_TargetTimeToGo = " {0} {1} minutes {2} remaining to complete";
            audioCue.Speak_TargetCaloriesToGo = " {0} calories remaining to complete";
            audioCue.Speak_TargetPaceOK = "you're are on yout target pace. Keep it up";
            // Takes two slots, for minutes and for seconds, followed by the singular unit chosen
            // from Units. The too-slow variant on the next line has the same slot layout.
            audioCue.Speak_TargetPaceTooFast = "you're ahead your target pace by {0} minutes {1} seconds per " + (user.Units == 1 ? "kilometer" : "mile");
            audioCue.Speak_TargetPaceTooSlow = "you're behind your target pace by {0} minutes {1} seconds per " + (user.Units == 1 ? "kilometer" : "mile");
            audioCue.Speak_TargetSpeedOK = "you're are on yout target speed. Keep it up";
            // The speed-deviation templates take one slot and append the plural unit plus "per
            // hour", like Speak_Speed.
            audioCue.Speak_TargetSpeedTooFast = "you're ahead your target speed by {0} " + (user.Units == 1 ? "kilometers" : "miles") + " per hour";
            audioCue.Speak_TargetSpeedTooSlow = "you're behind your target pace by {0} " + (user.Units == 1 ? "kilometers" : "miles") + " per hour";
            audioCue.WAV_WorkoutCompleted = "Workout completed";
            // Every block gives WAV_speed five entries in the same order, so a given index selects
            // the matching phrase in any language. An index of 5 or more throws
            // IndexOutOfRangeException whichever language is chosen.
            audioCue.WAV_speed = new string[] { "slow pace", "steady pace", "fast pace", "warmup", "cooldown" };
            // Every block gives WAV_HRZone four entries in the same order, and each entry ends
            // with a comma that is part of the spoken text. Valid indexes are 0 to 3 in every
            // language.
            audioCue.WAV_HRZone = new string[] { "moderate activity cardio zone,", "burning fat cardio zone,", "aerobic cardio zone,", "anaerobic cardio zone," };
            audioCue.Speak_Minutes = "{0} minutes";
            audioCue.Speak_Seconds = "{0} seconds";
            audioCue.Speak_And = "and";
            // Takes two slots, {0} before the verb and {1} after the colon.
            audioCue.Speak_Messages = "{0} said: {1}";

            // Appended first, so it becomes index 0 and the value GetAudioCue returns when nothing
            // else matches.
            Add(audioCue);

            // Français (French)
            audioCue = new AudioCues();
            // The prefix "fr" means any culture that starts with "fr", such as "fr-CA" or plain
            // "fr", resolves to this entry.
            audioCue.Name = "fr-FR";
            // The key differs per block ("String_Francais" here), and each key is looked up in the
            // same resource loaded at the top.
            audioCue.DisplayName = _textSource.GetText("String_Francais");
            audioCue.WAV_ActivityResumed = "reprise de l'activité";
            audioCue.WAV_ActivityStarted = "activité commencée";
            audioCue.WAV_ActivitySuspended = "activité suspendue";
            audioCue.WAV_ActivityTerminated = "activité terminée";
            audioCue.WAV_InvalidCommandVoiceDuringActivity = "Voix de commande non valide lors de l'enregistrement de l'activité";
            audioCue.WAV_InvalidCommandVoice = "Voix de commande prise en charge uniquement lors de l'activité";
            audioCue.WAV_PleaseWait = "Attendez s'il vous plait";
            // The same Units == 1 test selects "kilomètres", and any other value selects "miles".
            audioCue.Speak_KmMi = user.Units == 1 ? "kilomètres" : "miles";
            audioCue.Speak_MetersYards = user.Units == 1 ? "mètres" : "yards";
            audioCue.Speak_Distance = "distance parcourue {0} {1} ";
            audioCue.Speak_Time_Hours = "{0} heures";
            // Unlike the English template, this one includes the conjunction "et" before the
            // seconds value. The joining word therefore comes from the template in this language,
            // not from Speak_And.
            audioCue.Speak_Time_Seconds = "et {0} secondes";
            audioCue.Speak_Time_Hours_Minutes_Seconds = "temps écoulé {0} {1} minutes {2}";
            // The whole unit phrase is swapped, not just the noun: with Units = 1 the template
            // ends "au kilomètre", otherwise "des mile".
            audioCue.Speak_AvgPace_Hours_Minutes_Seconds = "rythme moyen {0} {1} minutes et {2} secondes " + (user.Units == 1 ? "au kilomètre" : "des mile");
            audioCue.Speak_CurrentPace_Hours_Minutes_Seconds = "rythme actuel {0} {1} minutes et {2} secondes " + (user.Units == 1 ? "au kilomètre" : "des mile");
            audioCue.Speak_Speed = "vitesse actuelle {0} " + (user.Units == 1 ? "kilomètres" : "miles") + " par heure";
            audioCue.Speak_AvgSpeed = "vitesse moyenne {0} " + (user.Units == 1 ? "kilomètres" : "miles") + " par heure";
            audioCue.Speak_Current_HeartRate = "fréquence cardiaque {0} battements par minute";
            audioCue.Speak_Current_Altitude = "altitude actuelle {0} " + (user.Units == 1 ? "mètres" : "pieds");
            audioCue.Speak_TotalClimb = "dénivelé {0} " + (user.Units == 1 ? "mètres" : "pieds");
            audioCue.Speak_Current_Cadence = "cadence actuelle {0:0}";
            audioCue.Speak_Total_Steps = "mesures totales {0}";
            // The unit word sits between the two slots, matching the slot order of the English
            // template, so the same arguments fit both.
            audioCue.Speak_IntervalTraining_DistanceBegin = "Prochain intervalle de {0} " + (user.Units == 1 ? "kilomètres" : "miles") + " {1}";
            audioCue.Speak_IntervalTraining_DistanceToGo = " {0} {1} pour terminer la phase {2}";
            audioCue.Speak_IntervalTraining_TimeBegin = "prochain intervalle de {0} {1} {2}";
            audioCue.Speak_IntervalTraining_TimeToGo = " {0} {1} pour terminer la phase {2}";
            audioCue.Speak_TargetDistanceToGo = " {0} {1} pour terminer";
            audioCue.Speak_TargetTimeToGo = " {0} {1} minutes {2} pour terminer";
            audioCue.Speak_TargetCaloriesToGo = " {0} calories pour terminer";
            audioCue.Speak_TargetPaceOK = "vous êtes sur votre objectif de paix. Continuez comme ça";
            audioCue.Speak_TargetPaceTooFast = "vous êtes en avance de votre objectif de paix de {0} minutes et {1} secondes " + (user.Units == 1 ? "au kilomètre" : "des mile");
            audioCue.Speak_TargetPaceTooSlow = "vous êtes derrière votre objectif de paix de {0} minutes et {1} secondes " + (user.Units == 1 ? "au kilomètre" : "des mile");
            audioCue.Speak_TargetSpeedOK = "vous êtes sur votre objectif de vitesse. Continuez comme ça";
            audioCue.Speak_TargetSpeedTooFast = "vous êtes en avance sur votre vitesse cible de {0} " + (user.Units == 1 ? "kilomètres" : "miles") + " par heure";
            audioCue.Speak_TargetSpeedTooSlow = "vous êtes derrière votre vitesse cible de {0} " + (user.Units == 1 ? "kilomètres" : "miles") + " par heure";
            audioCue.WAV_WorkoutCompleted = "entraînement terminé";
            // Five entries, in the same order as the English array, so the indexes line up.
            audioCue.WAV_speed = new string[] { "rythme lent", "rythme régulier", "rythme rapide", "réchauffement", "refroidir" };
            audioCue.WAV_HRZone = new string[] { "zone cardio avec une activité modérée,", "zone cardio dans la consommation de graisses,", "zone d'aérobic cardio,", "zone cardio anaérobie," };
            audioCue.Speak_Minutes = "{0} minutes";
            audioCue.Speak_Seconds = "{0} secondes";
            audioCue.Speak_And = "et";
            audioCue.Speak_Messages = "{0} dit: {1}";

            // Appended second, at index 1.
            Add(audioCue);

            // Deutsch (German)
            audioCue = new AudioCues();
            // The prefix "de" means cultures such as "de-AT" or "de-CH" also resolve to this
            // entry.
            audioCue.Name = "de-DE";
            audioCue.DisplayName = _textSource.GetText("String_Deutsch");
            audioCue.WAV_ActivityResumed = "Aktivität wieder aufgenommen";
            audioCue.WAV_ActivityStarted = "Aktivität begonnen";
            audioCue.WAV_ActivitySuspended = "Aktivität ausgesetzt";
            audioCue.WAV_ActivityTerminated = "Aktivität beendet";
            // The order of assignments differs from the English block, but each is an independent
            // property set, so it has no effect on the result.
            audioCue.WAV_PleaseWait = "bitte warten";
            audioCue.WAV_InvalidCommandVoiceDuringActivity = "Ungültiger Sprachbefehl während der Aufzeichnung der Aktivität";
            audioCue.WAV_InvalidCommandVoice = "Sprachbefehl wird nur während der Aktivität unterstützt";
            // With Units = 1 this selects "Kilometern", otherwise "meilen".
            audioCue.Speak_KmMi = user.Units == 1 ? "Kilometern" : "meilen";
            audioCue.Speak_MetersYards = user.Units == 1 ? "metern" : "yards";
            audioCue.Speak_Distance = "entfernung {0} {1} ";
            audioCue.Speak_Time_Hours = "{0} stunde";
            // Like the French block, this template includes its own conjunction ("und") before the
            // seconds slot.
            audioCue.Speak_Time_Seconds = "und {0} sekunden";
            audioCue.Speak_Time_Hours_Minutes_Seconds = "zeit {0} {1} minuten {2}";
            // The pace suffix is "pro Kilometer" when Units == 1 and "für Meilen" otherwise,
            // concatenated now.
            audioCue.Speak_AvgPace_Hours_Minutes_Seconds = "durchschnittliches Tempo {0} {1} minuten und {2} sekunden " + (user.Units == 1 ? "pro Kilometer" : "für Meilen");
            audioCue.Speak_CurrentPace_Hours_Minutes_Seconds = "derzeitige Tempo {0} {1} minuten und {2} sekunden " + (user.Units == 1 ? "pro Kilometer" : "für Meilen");
            audioCue.Speak_Speed = "Istdrehzahl {0} " + (user.Units == 1 ? "Kilometern" : "meilen") + " pro Stunde";
            audioCue.Speak_AvgSpeed = "durchschnittliche Geschwindigkeit {0} " + (user.Units == 1 ? "Kilometern" : "meilen") + " pro Stunde";
            audioCue.Speak_Current_HeartRate = "Herzfrequenz {0} Schläge pro Minute";
            audioCue.Speak_Current_Altitude = "aktuelle Höhe {0} " + (user.Units == 1 ? "metern" : "Füße");
            audioCue.Speak_TotalClimb = "Gesamtanstieg {0} " + (user.Units == 1 ? "metern" : "Füße");
            // Uses the same "{0:0}" whole-number format as the other languages, so cadence rounds
            // identically everywhere.
            audioCue.Speak_Current_Cadence = "aktuelle Trittfrequenz {0:0}";
            audioCue.Speak_Total_Steps = "gesamt schritte {0}";
            audioCue.Speak_IntervalTraining_DistanceBegin = "Nächstes Intervall {0} " + (user.Units == 1 ? "Kilometern" : "meilen") + " {1}";
            audioCue.Speak_IntervalTraining_DistanceToGo = " {0} {1} um die schnelle phase {2}";
            audioCue.Speak_IntervalTraining_TimeBegin = "Nächstes Intervall {0} {1} {2}";
            audioCue.Speak_IntervalTraining_TimeToGo = " {0} {1} um die schnelle phase {2}";
            audioCue.Speak_TargetDistanceToGo = " {0} {1} um die schnelle";
            audioCue.Speak_TargetTimeToGo = " {0} {1} minuten {2} um die schnelle";
            audioCue.Speak_TargetCaloriesToGo = " {0} kalorien um die schnelle";
            audioCue.Speak_TargetPaceOK = "Sie sind auf Ihrem Ziel Frieden. Weiter so";
            audioCue.Speak_TargetPaceTooFast = "Sie sind Ihrem Ziel Frieden um {0} minuten und {1} sekunden " + (user.Units == 1 ? "pro Kilometer" : "für Meilen");
            audioCue.Speak_TargetPaceTooSlow = "Sie sind hinter Ihrem Ziel Frieden um de {0} minuten und {1} sekunden " + (user.Units == 1 ? "pro Kilometer" : "für Meilen");
            audioCue.Speak_TargetSpeedOK = "Sie sind auf Ihrem Ziel Frieden. Weiter so";
            audioCue.Speak_TargetSpeedTooFast = "Du bist deiner Zielgeschwindigkeit um {0} " + (user.Units == 1 ? "Kilometern" : "meilen") + " pro Stunde";
            audioCue.Speak_TargetSpeedTooSlow = "Du bist hinter deiner Zielgeschwindigkeit um {0} " + (user.Units == 1 ? "Kilometern" : "meilen") + " pro Stunde";
            audioCue.WAV_WorkoutCompleted = "training abgeschlossen";
            audioCue.WAV_speed = new string[] { "langsamen Tempo", "regelmäßigen Tempo", "schnellen Tempo", "aufwärmen", "abkühlen" };
            audioCue.WAV_HRZone = new string[] { "Cardiozone mit mäßiger Aktivität,", "Fettverbrennung Cardio-Zone,", "Aerobic Cardio Zone,", "anaeroben Cardio Zone," };
            audioCue.Speak_Minutes = "{0} minuten";
            audioCue.Speak_Seconds = "{0} sekunden";
            audioCue.Speak_And = "und";
            audioCue.Speak_Messages = "{0} sagte: {1}";

            // Appended third, at index 2.
            Add(audioCue);

            // Español (Spanish)
            audioCue = new AudioCues();
            // The prefix "es" means "es-MX", "es-AR" and plain "es" all resolve to this entry.
            audioCue.Name = "es-ES";
            audioCue.DisplayName = _textSource.GetText("String_Spanish");
            audioCue.WAV_ActivityResumed = "actividad reanudada";
            audioCue.WAV_ActivityStarted = "actividad comenzada";
            audioCue.WAV_ActivitySuspended = "actividad suspendida";
            audioCue.WAV_ActivityTerminated = "actividad terminada";
            audioCue.WAV_PleaseWait = "por favor espere";
            audioCue.WAV_InvalidCommandVoiceDuringActivity = "Voz de comando no válido durante la grabación de la actividad";
            audioCue.WAV_InvalidCommandVoice = "Voz de comando apoyado sólo durante la actividad";
            audioCue.Speak_KmMi = user.Units == 1 ? "kilómetros" : "millas";
            audioCue.Speak_MetersYards = user.Units == 1 ? "metros" : "yardas";
            audioCue.Speak_Distance = "distancia {0} {1} ";
            audioCue.Speak_Time_Hours = "{0} horas";
            // Includes the conjunction "y" before the seconds slot, like the French and German
            // templates.
            audioCue.Speak_Time_Seconds = "y {0} segundos";
            audioCue.Speak_Time_Hours_Minutes_Seconds = "tiempo {0} {1} minutos {2}";
            // With Units = 1 the template ends "por kilómetro", otherwise "por milla", with three
            // slots left open.
            audioCue.Speak_AvgPace_Hours_Minutes_Seconds = "Ritmo de paso promedio {0} {1} minutos y {2} segundos por " + (user.Units == 1 ? "kilómetro" : "milla");
            audioCue.Speak_CurrentPace_Hours_Minutes_Seconds = "Ritmo de paso actual {0} {1} minutos y {2} segundos por " + (user.Units == 1 ? "kilómetro" : "milla");
            audioCue.Speak_Speed = "Velocidad actual {0} " + (user.Units == 1 ? "kilómetros" : "millas") + " por hora";
            audioCue.Speak_AvgSpeed = "Velocidad promedio {0} " + (user.Units == 1 ? "kilómetros" : "millas") + " por hora";
            audioCue.Speak_Current_HeartRate = "frecuencia cardíaca {0} pulsaciones por minuto";
            audioCue.Speak_Current_Altitude = "altitud actual {0} " + (user.Units == 1 ? "metros" : "pies");
            audioCue.Speak_TotalClimb = "subida total de {0} " + (user.Units == 1 ? "metros" : "pies");
            audioCue.Speak_Current_Cadence = "cadencia actual {0:0}";
            audioCue.Speak_Total_Steps = "total de pasos {0}";
            // Keeps the same two-slot layout as the other languages, with the unit word fixed
            // between {0} and {1}.
            audioCue.Speak_IntervalTraining_DistanceBegin = "Siguiente intervalo de {0} " + (user.Units == 1 ? "kilómetros" : "millas") + " {1}";
            audioCue.Speak_IntervalTraining_DistanceToGo = " {0} {1} para completar la fase {2}";
            audioCue.Speak_IntervalTraining_TimeBegin = "Siguiente intervalo de {0} {1} {2}";
            audioCue.Speak_IntervalTraining_TimeToGo = " {0} {1} para completar la fase {2}";
            audioCue.Speak_TargetDistanceToGo = " {0} {1} para completar";
            audioCue.Speak_TargetTimeToGo = " {0} {1} minutos {2} para completar";
            audioCue.Speak_TargetCaloriesToGo = " {0} calorías para completar";
            audioCue.Speak_TargetPaceOK = "estás en tu objetivo de paz. Sigue así";
            audioCue.Speak_TargetPaceTooFast = "estás por delante de tu paz objetivo por {0} minutos y {1} segundos por " + (user.Units == 1 ? "kilómetro" : "milla");
            audioCue.Speak_TargetPaceTooSlow = "estás detrás de tu paz objetivo a los {0} minutos y {1} segundos por " + (user.Units == 1 ? "kilómetro" : "milla");
            audioCue.Speak_TargetSpeedOK = "estás en tu velocidad objetivo. Sigue así";
            audioCue.Speak_TargetSpeedTooFast = "estás por delante de tu velocidad objetivo en {0} " + (user.Units == 1 ? "kilómetros" : "millas") + " por hora";
            audioCue.Speak_TargetSpeedTooSlow = "estás detrás de tu velocidad objetivo en {0} " + (user.Units == 1 ? "kilómetros" : "millas") + " por hora";
            audioCue.WAV_WorkoutCompleted = "de entrenamiento completado";
            audioCue.WAV_speed = new string[] { "ritmo lento", "ritmo regular", "ritmo acelerado", "calefacción", "cálmate" };
            audioCue.WAV_HRZone = new string[] { "zona de cardio con actividad moderada,", "zona de cardio en el consumo de grasas,", "área de aeróbicos cardio,", "zona de cardio anaeróbico," };
            audioCue.Speak_Minutes = "{0} minutos";
            audioCue.Speak_Seconds = "{0} segundos";
            audioCue.Speak_And = "y";
            audioCue.Speak_Messages = "{0} dijo: {1}";

            // Appended fourth, at index 3.
            Add(audioCue);

            // Italiano
            audioCue = new AudioCues();
            // The prefix "it" means "it-CH" and plain "it" also resolve to this entry.
            audioCue.Name = "it-IT";
            audioCue.DisplayName = _textSource.GetText("String_Italian");
            audioCue.WAV_ActivityResumed = "Attività ripresa";
            audioCue.WAV_ActivityStarted = "Attività iniziata";
            audioCue.WAV_ActivitySuspended = "Attività sospesa";
            audioCue.WAV_ActivityTerminated = "Attività completata";
            audioCue.WAV_InvalidCommandVoiceDuringActivity = "Comando vocale non valido durante la registrazione dell'attività";
            audioCue.WAV_InvalidCommandVoice = "Comando vocale supportato solo durante l'attività";
            audioCue.WAV_PleaseWait = "Attendere prego";
            audioCue.Speak_KmMi = user.Units == 1 ? "chilometri" : "miglia"; ;
            audioCue.Speak_MetersYards = user.Units == 1 ? "metri" : "iarde";
            audioCue.Speak_Distance = "percorsa una distanza di {0} {1} ";
            audioCue.Speak_Time_Hours = "{0} ore";
            audioCue.Speak_Time_Seconds = "e {0} secondi";
            // This elapsed-time template ends with a period inside the literal, which is kept in
            // the output.
            audioCue.Speak_Time_Hours_Minutes_Seconds = "Sono trascorsi {0} {1} minuti {2}.";
            audioCue.Speak_AvgPace_Hours_Minutes_Seconds = "Passo medio {0} {1} minuti e {2} secondi " + (user.Units == 1 ? "al chilometro" : "per miglia");
            audioCue.Speak_CurrentPace_Hours_Minutes_Seconds = "Passo corrente  {0} {1} minuti e {2} secondi " + (user.Units == 1 ? "al chilometro" : "per miglia");
            audioCue.Speak_Speed = "Velocità corrente {0} " + (user.Units == 1 ? "chilometri" : "miglia") + " all'ora";
            audioCue.Speak_AvgSpeed = "Velocità media {0} " + (user.Units == 1 ? "chilometri" : "miglia") + " all'ora";
            audioCue.Speak_Current_HeartRate = "frequenza cardiaca {0} per minuto";
            audioCue.Speak_Current_Altitude = "altitudine {0} " + (user.Units == 1 ? "metri" : "piedi");
            audioCue.Speak_TotalClimb = "dislivello totale {0} " + (user.Units == 1 ? "metri" : "piedi");
            audioCue.Speak_Current_Cadence = "cadenza corrente {0:0}";
            audioCue.Speak_Total_Steps = "passi totali {0}";
            // The word "con" is placed before the {1} slot, so the formatted text reads the
            // interval length and unit, then "con", then the second argument.
            audioCue.Speak_IntervalTraining_DistanceBegin = "prossimo intervallo di {0} " + (user.Units == 1 ? "chilometri" : "miglia") + " con {1}";
            audioCue.Speak_IntervalTraining_DistanceToGo = " {0} {1} al completamento della fase {2}";
            audioCue.Speak_IntervalTraining_TimeBegin = "Prossimo intervallo di {0} {1} {2}";
            // Unlike the distance "to go" template above, this one has "con" before {2}, so the
            // two interval "to go" templates are not interchangeable in this language.
            audioCue.Speak_IntervalTraining_TimeToGo = " {0} {1} al completamento della fase con {2}";
            audioCue.Speak_TargetDistanceToGo = " {0} {1} al completamento";
            audioCue.Speak_TargetTimeToGo = " {0} {1} minuti {2} al completamento";
            audioCue.Speak_TargetCaloriesToGo = " {0} calorie al completamento";
            audioCue.Speak_TargetPaceOK = "sei in linea con il passo che volevi mantenere. Continua così";
            audioCue.Speak_TargetPaceTooFast = "sei avanti al tuo passo obiettivo di {0} minuti e {1} secondi " + (user.Units == 1 ? "al chilometro" : "per miglia");
            audioCue.Speak_TargetPaceTooSlow = "sei indietro rispetto al tuo passo obiettivo di {0} minuti e {1} secondi " + (user.Units == 1 ? "al chilometro" : "per miglia");
            audioCue.Speak_TargetSpeedOK = "sei in linea con la velocità che volevi mantenere. continua così";
            audioCue.Speak_TargetSpeedTooFast = "sei più veloce della tua velocità target di {0} " + (user.Units == 1 ? "chilometri" : "miglia") + " all'ora";
            audioCue.Speak_TargetSpeedTooSlow = "sei più lento della tua velocità target di {0} " + (user.Units == 1 ? "chilometri" : "miglia") + " all'ora";
            audioCue.WAV_WorkoutCompleted = "allenamento completato";
            // Five entries in the same order as the other blocks.
            audioCue.WAV_speed = new string[] { "andatura lenta", "andatura sostenuta", "andatura veloce", "riscaldamento", "defaticamento" };
            audioCue.WAV_HRZone = new string[] { "zona cardio ad attività moderata,", "zona cardio a consumo di grassi,", "zona cardio aerobica,", "zona cardio anaerobica," };
            audioCue.Speak_Minutes = "{0} minuti";
            audioCue.Speak_Seconds = "{0} secondi";
            audioCue.Speak_And = "e";
            audioCue.Speak_Messages = "{0} ha detto: {1}";

            // Appended fifth, at index 4.
            Add(audioCue);

            // 中文
            audioCue = new AudioCues();
            // The prefix "zh" means "zh-TW", "zh-HK" and any other "zh" culture resolve to this
            // entry, since only two letters are compared.
            audioCue.Name = "zh-CN";
            audioCue.DisplayName = _textSource.GetText("String_Chinese");
            audioCue.WAV_ActivityResumed = "活动已恢复";
            audioCue.WAV_ActivityStarted = "活动已开始";
            audioCue.WAV_ActivitySuspended = "活动已搁置";
            audioCue.WAV_ActivityTerminated = "活动已完成";
            audioCue.WAV_InvalidCommandVoiceDuringActivity = "此声控指令在活动中无效";
            audioCue.WAV_InvalidCommandVoice = "此声控指令仅在活动中有效";
            audioCue.WAV_PleaseWait = "请等待";
            audioCue.Speak_KmMi = user.Units == 1 ? "公里" : "英里"; ;
            audioCue.Speak_MetersYards = user.Units == 1 ? "米" : "码";
            // These templates have no spaces around the slots. Whitespace inside a template is
            // copied as it is, so the formatted text has no separators here.
            audioCue.Speak_Distance = "距离{0}{1} ";
            audioCue.Speak_Time_Hours = "{0}小时";
            audioCue.Speak_Time_Seconds = "{0} 秒";
            audioCue.Speak_Time_Hours_Minutes_Seconds = "时间 {0} {1} 分钟 {2}";
            audioCue.Speak_AvgPace_Hours_Minutes_Seconds = "平均配速为 {0} {1}分 {2}秒每" + (user.Units == 1 ? "公里" : "英里");
            audioCue.Speak_CurrentPace_Hours_Minutes_Seconds = "当前配速为 {0} {1}分 {2}秒每" + (user.Units == 1 ? "公里" : "英里");
            audioCue.Speak_Speed = "当前速度为{0}" + (user.Units == 1 ? "公里" : "英里") + " 每小时";
            audioCue.Speak_AvgSpeed = "平均速度为{0}" + (user.Units == 1 ? "公里" : "英里") + " 每小时";
            // The slot sits in the middle of the sentence, which works because formatting places
            // each argument by its index wherever the {n} item appears.
            audioCue.Speak_Current_HeartRate = "心率为每分钟{0}下";
            audioCue.Speak_Current_Altitude = "当前海拔高度为{0}" + (user.Units == 1 ? "米" : "英尺");
            audioCue.Speak_TotalClimb = "海拔落差{0}" + (user.Units == 1 ? "米" : "英尺");
            audioCue.Speak_Current_Cadence = "当前步伐为{0:0}";
            audioCue.Speak_Total_Steps = "总步数{0}";
            audioCue.Speak_IntervalTraining_DistanceBegin = "下一任务{0}" + (user.Units == 1 ? "公里" : "英里") + " {1}";
            // The slots appear in a different position than in the English " {0} {1} remaining to
            // complete the {2} interval". Because arguments are placed by index, the same argument
            // list fills different parts of the sentence here.
            audioCue.Speak_IntervalTraining_DistanceToGo = "完成{0}任务还剩{1}{2}";
            audioCue.Speak_IntervalTraining_TimeBegin = "下一任务{0}{1}{2}";
            audioCue.Speak_IntervalTraining_TimeToGo = "完成{0}任务还剩{1}{2}";
            audioCue.Speak_TargetDistanceToGo = "{0} {1} 到完成";
            audioCue.Speak_TargetTimeToGo = " {0} {1} 分钟 {2} 到完成";
            audioCue.Speak_TargetCaloriesToGo = " {0} 卡路里 到完成"; ;
            audioCue.Speak_TargetPaceOK = "你是目标节奏。 坚持下去";
            audioCue.Speak_TargetPaceTooFast = "你的目标速度提前了 {0}分 {1}秒每" + (user.Units == 1 ? "公里" : "英里");
            audioCue.Speak_TargetPaceTooSlow = "你的目标速度落后 {0}分 {1}秒每" + (user.Units == 1 ? "公里" : "英里");
            audioCue.Speak_TargetSpeedOK = "你是在目标速度上。 坚持下去";
            audioCue.Speak_TargetSpeedTooFast = "你的目标速度提前 {0}" + (user.Units == 1 ? "公里" : "英里") + " 每小时";
            audioCue.Speak_TargetSpeedTooSlow = "你的目标速度落后 {0}" + (user.Units == 1 ? "公里" : "英里") + " 每小时";
            audioCue.WAV_WorkoutCompleted = "锻炼已完成";
            audioCue.WAV_speed = new string[] { "慢步", "稳步", "快步", "热身", "冷却" };
            // Four entries, each ending with a comma like the other languages' zone arrays.
            audioCue.WAV_HRZone = new string[] { "中度运动,", "燃脂运动,", "有氧运动,", "无氧运动," };
            audioCue.Speak_Minutes = "{0}分钟";
            audioCue.Speak_Seconds = "{0}秒";
            audioCue.Speak_And = "和";
            audioCue.Speak_Messages = "{0} 说: {1}";

            // Appended sixth, at index 5.
            Add(audioCue);

            // Português (Portuguese)
            audioCue = new AudioCues();
            // The only entry with prefix "pt", so "pt-PT" also resolves to this Brazilian set.
            audioCue.Name = "pt-BR";
            audioCue.DisplayName = _textSource.GetText("String_Portuguese");
            audioCue.WAV_ActivityResumed = "Atividade retomada";
            audioCue.WAV_ActivityStarted = "Atividade iniciada";
            audioCue.WAV_ActivitySuspended = "Atividade suspensa";
            audioCue.WAV_ActivityTerminated = "Atividade concluída";
            audioCue.WAV_InvalidCommandVoiceDuringActivity = "Este comando de voz é a voz de comando inválido durante uma atividade";
            audioCue.WAV_InvalidCommandVoice = "Este comando de voz é suportado apenas durante uma atividade";
            audioCue.WAV_PleaseWait = "Por favor aguarde";
            // With Units = 1 this selects "quilômetros", otherwise "milhas".
            audioCue.Speak_KmMi = user.Units == 1 ? "quilômetros" : "milhas";
            audioCue.Speak_MetersYards = user.Units == 1 ? "metros" : "jardas";
            audioCue.Speak_Distance = "distância {0} {1} ";
            audioCue.Speak_Time_Hours = "{0} horas";
            audioCue.Speak_Time_Seconds = "{0} segundos";
            audioCue.Speak_Time_Hours_Minutes_Seconds = "Tempo {0} {1} minutos {2}";
            audioCue.Speak_AvgPace_Hours_Minutes_Seconds = "Ritmo médio {0} {1} minutos {2} segundos por" + (user.Units == 1 ? "quilômetro" : "milha");
            audioCue.Speak_CurrentPace_Hours_Minutes_Seconds = "Ritmo atual {0} {1} minutos {2} segundos por" + (user.Units == 1 ? "quilômetro" : "milha");
            audioCue.Speak_Speed = "Velocidade atual {0} " + (user.Units == 1 ? "quilômetros" : "milhas") + " por hora";
            audioCue.Speak_AvgSpeed = "Velocidade média {0} " + (user.Units == 1 ? "quilômetros" : "milhas") + " por hora";
            audioCue.Speak_Current_HeartRate = "freqüência cardíaca {0} batimentos por minuto";
            audioCue.Speak_Current_Altitude = "altitude atual {0} " + (user.Units == 1 ? "metros" : "pés");
            audioCue.Speak_TotalClimb = "subida total de {0} " + (user.Units == 1 ? "metros" : "pés");
            audioCue.Speak_Current_Cadence = "cadência atual {0:0}";
            audioCue.Speak_Total_Steps = "total de passos {0}";
            // Two slots with the unit word fixed between them, following the same layout as the
            // other blocks.
            audioCue.Speak_IntervalTraining_DistanceBegin = "Próxima intervalo de {0} " + (user.Units == 1 ? "quilômetros" : "milhas") + " {1}";
            audioCue.Speak_IntervalTraining_DistanceToGo = " {0} {1} para concluir a fase de {2}";
            audioCue.Speak_IntervalTraining_TimeBegin = "Próxima intervalo de {0} {1} {2}";
            audioCue.Speak_IntervalTraining_TimeToGo = " {0} {1} para concluir a fase de {2}";
            audioCue.Speak_TargetDistanceToGo = " {0} {1} para concluir";
            audioCue.Speak_TargetTimeToGo = " {0} {1} minutos {2} para concluir";
            audioCue.Speak_TargetCaloriesToGo = " {0} calorias para concluir";
            audioCue.Speak_TargetPaceOK = "você está no ritmo desejado. Continue assim";
            audioCue.Speak_TargetPaceTooFast = "você está à frente do seu ritmo alvo em {0} minutos {1} segundos por" + (user.Units == 1 ? "quilômetro" : "milha");
            audioCue.Speak_TargetPaceTooSlow = "você está atrasado em {0} minutos {1} segundos por" + (user.Units == 1 ? "quilômetro" : "milha");
            audioCue.Speak_TargetSpeedOK = "você está na sua velocidade alvo. Continue assim";
            audioCue.Speak_TargetSpeedTooFast = "você está à frente da sua velocidade alvo em {0} " + (user.Units == 1 ? "quilômetros" : "milhas") + " por hora";
            audioCue.Speak_TargetSpeedTooSlow = "você está atrás da sua velocidade alvo em {0} " + (user.Units == 1 ? "quilômetros" : "milhas") + " por hora";
            audioCue.WAV_WorkoutCompleted = "treino concluído";
            // Five entries in the shared order.
            audioCue.WAV_speed = new string[] { "ritmo lento", "ritmo regular", "ritmo acelerado", "aquecimento", "esfriar" };
            audioCue.WAV_HRZone = new string[] { "zona de cardio com atividade moderada,", "zona de cardio com o consumo de gordura,", "área aeróbica cardio,", "zona cardio anaeróbio," };
            audioCue.Speak_Minutes = "{0} minutos";
            audioCue.Speak_Seconds = "{0} segundos";
            audioCue.Speak_And = "and";
            audioCue.Speak_Messages = "{0} disse: {1}";

            // Appended seventh, at index 6.
            Add(audioCue);


            // Polski (Polish)
            audioCue = new AudioCues();
            // The prefix "pl" is unique among the entries, so any Polish culture resolves here.
            audioCue.Name = "pl-PL";
            audioCue.DisplayName = _textSource.GetText("String_Polish");
            audioCue.WAV_ActivityResumed = "Aktywność wznowiona";
            audioCue.WAV_ActivityStarted = "Aktywność rozpoczęta";
            audioCue.WAV_ActivitySuspended = "Aktywność zawieszona";
            audioCue.WAV_ActivityTerminated = "Aktywność zakończona";
            audioCue.WAV_InvalidCommandVoiceDuringActivity = "To polecenie głosowe jest niepoprawne podczas aktywności";
            audioCue.WAV_InvalidCommandVoice = "To polecenie głosowe jest obsługiwane tylko podczas aktywności";
            audioCue.WAV_PleaseWait = "Proszę czekać";
            // With Units = 1 this selects "kilometrów", otherwise "mil". The same words are reused
            // in the pace and speed templates below.
            audioCue.Speak_KmMi = user.Units == 1 ? "kilometrów" : "mil";
            audioCue.Speak_MetersYards = user.Units == 1 ? "metrów" : "jardy";
            audioCue.Speak_Distance = "Dystans {0} {1} ";
            audioCue.Speak_Time_Hours = "{0} godzin";
            audioCue.Speak_Time_Seconds = "{0} sekund";
            audioCue.Speak_Time_Hours_Minutes_Seconds = "Czas {0} {1} minut {2}";
            // The pace suffix reuses the same unit word as Speak_KmMi, appended after "na".
            audioCue.Speak_AvgPace_Hours_Minutes_Seconds = "Średnie tempo wynosi {0} {1} minut i {2} sekund na " + (user.Units == 1 ? "kilometrów" : "mil");
            audioCue.Speak_CurrentPace_Hours_Minutes_Seconds = "Aktualne tempo wynosi {0} {1} minut {2} sekund na " + (user.Units == 1 ? "kilometrów" : "mil");
            audioCue.Speak_Speed = "Aktualna prędkość {0} " + (user.Units == 1 ? "kilometrów" : "mil") + " za godzinę";
            audioCue.Speak_AvgSpeed = "Średnia prędkość {0} " + (user.Units == 1 ? "kilometrów" : "mil") + " za godzinę";
            audioCue.Speak_Current_HeartRate = "Bicie serca {0} uderzeń na sekundę";
            audioCue.Speak_Current_Altitude = "aktualne wzniesienie {0} " + (user.Units == 1 ? "metrów" : "stóp");
            audioCue.Speak_TotalClimb = "suma wzniesień {0} " + (user.Units == 1 ? "metrów" : "stóp");
            audioCue.Speak_Current_Cadence = "aktualny rytm {0:0}";
            audioCue.Speak_Total_Steps = "suma kroków {0}";
            audioCue.Speak_IntervalTraining_DistanceBegin = "Następny interwał {0} " + (user.Units == 1 ? "kilometrów" : "mil") + " {1}";
            audioCue.Speak_IntervalTraining_DistanceToGo = " {0} {1} pozostało do skończenia {2}";
            audioCue.Speak_IntervalTraining_TimeBegin = "Następny interwał  {0} {1} {2}";
            audioCue.Speak_IntervalTraining_TimeToGo = " {0} {1} pozostało do skończenia {2}";
            audioCue.Speak_TargetDistanceToGo = " {0} {1} pozostało do skończenia";
            audioCue.Speak_TargetTimeToGo = " {0} {1} minut {2} pozostało do skończenia";
            audioCue.Speak_TargetCaloriesToGo = " {0} kalorie pozostało do skończenia";
            audioCue.Speak_TargetPaceOK = "jesteś na docelowym tempie. Trzymaj to";
            audioCue.Speak_TargetPaceTooFast = "osiągasz docelowe tempo o {0} minut i {1} sekund na " + (user.Units == 1 ? "kilometrów" : "mil");
            audioCue.Speak_TargetPaceTooSlow = "jesteś za swoim docelowym tempem o {0} minut i {1} sekund na " + (user.Units == 1 ? "kilometrów" : "mil");
            audioCue.Speak_TargetSpeedOK = "jesteś na właściwej prędkości. Trzymaj to";
            audioCue.Speak_TargetSpeedTooFast = "osiągasz prędkość docelową o {0} " + (user.Units == 1 ? "kilometrów" : "mil") + " za godzinę";
            audioCue.Speak_TargetSpeedTooSlow = "jesteś za swoją docelową prędkością przez {0} " + (user.Units == 1 ? "kilometrów" : "mil") + " za godzinę";
            audioCue.WAV_WorkoutCompleted = "Trening zakończony";
            // Five entries in the shared order.
            audioCue.WAV_speed = new string[] { "wolnego tempa", "stałego tempa", "szybkiego tempa", "rozgrzewki", "ochłonięcia" };
            audioCue.WAV_HRZone = new string[] { "Strefa kardio umiarkowanej aktywności,", "Strefa kardio spalania tłuszczu,", "Strefa aerobicznego kardio,", "Strefa beztlenowego kardio," };
            audioCue.Speak_Minutes = "{0} minut";
            audioCue.Speak_Seconds = "{0} sekund";
            audioCue.Speak_And = "i";
            audioCue.Speak_Messages = "{0} powiedział: {1}";

            // Appended eighth, at index 7.
            Add(audioCue);

            // Русский (Russian)
            audioCue = new AudioCues();
            // The prefix "ru" is unique here, so any Russian culture resolves to this last entry.
            audioCue.Name = "ru-RU";
            audioCue.DisplayName = _textSource.GetText("String_Russian");
            audioCue.WAV_ActivityResumed = "активность возобновилась";
            audioCue.WAV_ActivityStarted = "деятельность началась";
            audioCue.WAV_ActivitySuspended = "Деятельность приостановлена";
            audioCue.WAV_ActivityTerminated = "активность прекращается";
            audioCue.WAV_InvalidCommandVoiceDuringActivity = "Этот голос Неверная команда голосовых команд во время деятельности";
            audioCue.WAV_InvalidCommandVoice = "Этот голос команда поддерживается только во время активности";
            audioCue.WAV_PleaseWait = "Пожалуйста, подождите";
            // With Units = 1 this selects "километров", otherwise "мили".
            audioCue.Speak_KmMi = user.Units == 1 ? "километров" : "мили";
            audioCue.Speak_MetersYards = user.Units == 1 ? "метров" : "ярды";
            audioCue.Speak_Distance = "Расстояние {0} {1} ";
            audioCue.Speak_Time_Hours = "{0} часов";
            audioCue.Speak_Time_Seconds = "{0} секунд";
            audioCue.Speak_Time_Hours_Minutes_Seconds = "Время {0} {1} минуты {2}";
            // The pace templates append "километр" or "мили" depending on Units, with three slots
            // left open.
            audioCue.Speak_AvgPace_Hours_Minutes_Seconds = "Средний мир {0} {1} минуты {2}  секунды " + (user.Units == 1 ? "километр" : "мили");
            audioCue.Speak_CurrentPace_Hours_Minutes_Seconds = "Текущий мира {0} {1} минуты {2}  секунды " + (user.Units == 1 ? "километр" : "мили");
            audioCue.Speak_Speed = "Текущая скорость {0} " + (user.Units == 1 ? "километров" : "мили") + " в час";
            audioCue.Speak_AvgSpeed = "Средняя скорость {0} " + (user.Units == 1 ? "километров" : "мили") + " в час";
            audioCue.Speak_Current_HeartRate = "ЧСС {0} ударов в минуту";
            audioCue.Speak_Current_Altitude = "текущая высота {0} " + (user.Units == 1 ? "метров" : "футов");
            audioCue.Speak_TotalClimb = "Общий набор высоты {0} " + (user.Units == 1 ? "метров" : "футов");
            audioCue.Speak_Current_Cadence = "ток каденция {0:0}";
            audioCue.Speak_Total_Steps = "Всего шаги {0}";
            audioCue.Speak_IntervalTraining_DistanceBegin = "Следующая интервал {0} " + (user.Units == 1 ? "километров" : "мили") + " {1}";
            audioCue.Speak_IntervalTraining_DistanceToGo = " {0} {1} до завершения этапа {2}";
            audioCue.Speak_IntervalTraining_TimeBegin = "Следующая интервал {0} {1} {2}";
            audioCue.Speak_IntervalTraining_TimeToGo = " {0} {1}  до завершения этапа {2}";
            audioCue.Speak_TargetDistanceToGo = " {0} {1} до завершения";
            audioCue.Speak_TargetTimeToGo = " {0} {1} минут {2} до завершения";
            audioCue.Speak_TargetCaloriesToGo = " {0} калорий до завершения";
            audioCue.Speak_TargetPaceOK = "вы находитесь на целевом темпе. Продолжайте";
            audioCue.Speak_TargetPaceTooFast = "вы на шаг вперед на {0} минут {1} секунд " + (user.Units == 1 ? "километр" : "мили");
            audioCue.Speak_TargetPaceTooSlow = "вы отстаете от своего целевого темпа на {0} минут {1} секунд " + (user.Units == 1 ? "километр" : "мили");
            audioCue.Speak_TargetSpeedOK = "вы находитесь на целевой скорости. Продолжайте";
            audioCue.Speak_TargetSpeedTooFast = "вы достигли своей целевой скорости на {0} " + (user.Units == 1 ? "километров" : "мили") + " в час";
            audioCue.Speak_TargetSpeedTooSlow = "вы отстаете от целевой скорости на {0} " + (user.Units == 1 ? "километров" : "мили") + " в час";
            audioCue.WAV_WorkoutCompleted = "тренировки завершены";
            // Five entries in the same order as every other block.
            audioCue.WAV_speed = new string[] { "медленно ритм", "регулярный ритм", "быстрый ритм", "разминка", "перезарядка" };
            audioCue.WAV_HRZone = new string[] { "умеренная активность кардиозона,", "сжигание жира кардио зону,", "аэробная зона кардио,", "анаэробной зоне сердечно," };
            audioCue.Speak_Minutes = "{0} минут";
            audioCue.Speak_Seconds = "{0} секунд";
            audioCue.Speak_And = "и";
            audioCue.Speak_Messages = "{0} сказал: {1}";

            // Appended last, at index 8, which brings the list to nine entries.
            Add(audioCue);
        }

        /// <summary>
        /// Returns the first entry whose Name has the same first two characters as culture. The
        /// comparison is ordinal and case-sensitive, so "en-GB" returns en-US, "pt-PT" returns
        /// pt-BR and "fr" returns fr-FR, while "FR-fr" matches nothing and falls back to index 0. A
        /// null, empty or one-character culture skips the search and also gets index 0.
        /// </summary>
        public AudioCues GetAudioCue(string culture)
        {
            // le principe est de neutraliser la culture - renvoie la premiere occurence de la langue
            // en-US,en-GB -> en
            if ((culture != null) && (culture.Length >= 2))
            {
                // The list is enumerated in insertion order and the first match wins. With the
                // nine entries added above, every prefix occurs once, so order matters only if a
                // caller adds another entry with a repeated prefix.
                foreach (var item in this)
                {
                    // The culture's Substring is covered by the length check above. The item's
                    // Substring throws ArgumentOutOfRangeException for a Name shorter than two
                    // characters, and each Name added in the constructor has five.
                    if (item.Name.Substring(0,2) ==  culture.Substring(0, 2))
                    {
                        // Returns as soon as a match is found, so later entries with the same
                        // prefix are never reached.
                        return item;
                    }
                }
            }
            // Reached when culture is null, shorter than two characters or unmatched. Index 0 is
            // en-US unless a caller has reordered the list. If the list has been emptied, this
            // indexer throws ArgumentOutOfRangeException.
            return this[0];

        }
    }
}
