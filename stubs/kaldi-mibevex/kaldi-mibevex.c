/*
 * Stand-in for the native Kaldi library kaldi-mibevex (kaldi-mibevex.dll), which is not to be had.
 * It exports the model loading, result freeing and faster-decoder functions that
 * 007_MibevexKaldi imports (src/Native/Online2Nnet3Shared.cs and src/Native/NativeFasterDecoder.cs).
 * The incremental and grammar decoders are not stood in for: nothing calls them.
 *
 * It recognises no speech. It cuts the samples it is given into 10 ms frames; a frame whose RMS is
 * above VOICED_RMS is voiced. Each voiced stretch (voiced frames with gaps shorter than
 * HANGOVER_FRAMES) becomes one word, taken from the model's word symbol file by the stretch's
 * frequency, counted from its zero crossings: about 100 Hz gives the first word, 200 Hz the second
 * and so on, wrapping round. Symbols such as <eps>, <unk>, !SIL and #0 are not words. Times come from
 * sample counts, the confidence is the voiced share of the stretch's frames. An endpoint (advance
 * returns 1) follows Kaldi's rule 2: something decoded, then at least
 * --endpoint.rule2.min-trailing-silence seconds (default 0.5) without a voiced frame; the decoder
 * then takes no more samples until get_final, which gives the words and starts a new utterance.
 * A result's length ends at the end of its last word, so the caller replays what follows.
 * Phones are not produced. The structs match 007's src/Native/Model/Native_*.cs.
 */
#include <math.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#if defined(_WIN32)
#define EXPORT __declspec(dllexport)
#else
#define EXPORT __attribute__((visibility("default")))
#endif

#define VOICED_RMS 300.0
#define HANGOVER_FRAMES 10
#define DEFAULT_MIN_TRAILING_SILENCE 0.5
#define MIN_TRAILING_SILENCE_OPTION "--endpoint.rule2.min-trailing-silence="

/* Layouts read by the managed parsers. */
typedef struct {
    int word_id;
    int orthography_length;
    char *orthography;
    int start_time_in_ms;
    int length_in_ms;
    double confidence;
} native_word;

typedef struct {
    int phone_id;
    int orthography_length;
    char *orthography;
    int start_time_in_ms;
    int length_in_ms;
    double confidence;
} native_phone;

typedef struct {
    int length_in_ms;
    double likelihood;
    int number_of_words;
    native_word *words;
    int number_of_phones;
    native_phone *phones;
} native_n_best_result;

typedef struct {
    int64_t start_time_in_ms;
    int number_of_n_best_results;
    native_n_best_result *n_best_results;
} native_recognition_result;

typedef struct {
    int word_id;
    int orthography_length;
    char *orthography;
} native_partial_recognition_word;

typedef struct {
    int64_t start_time_in_ms;
    int number_of_words;
    native_partial_recognition_word *words;
} native_partial_recognition;

/* The stand-in's own state. */
typedef struct {
    int id;
    char *text;
} word_symbol;

typedef struct {
    word_symbol *words;
    int number_of_words;
} language_model;

typedef struct {
    int loaded;
} acoustic_model;

typedef struct {
    language_model *language_model;
    double min_trailing_silence;
} configuration;

typedef struct {
    int64_t start;
    int64_t end;
    int64_t voiced_samples;
    int64_t zero_crossings;
    int voiced_frames;
    int frames;
} stretch;

typedef struct {
    configuration *configuration;
    double min_trailing_silence;
    float sample_frequency;
    int frame_length;
    float *frame;
    int frame_fill;
    int64_t utterance_samples;
    stretch *stretches;
    int number_of_stretches;
    int capacity;
    int in_stretch;
    int silent_frames;
    float previous_sample;
    int endpoint;
} decoder;

static char *copy_text(const char *text, size_t length)
{
    char *copy = malloc(length + 1);
    memcpy(copy, text, length);
    copy[length] = '\0';
    return copy;
}

static void read_min_trailing_silence(int argc, char **argv, double *value)
{
    size_t option_length = strlen(MIN_TRAILING_SILENCE_OPTION);
    for (int i = 1; i < argc; i++) {
        if (argv[i] != NULL && strncmp(argv[i], MIN_TRAILING_SILENCE_OPTION, option_length) == 0) {
            *value = strtod(argv[i] + option_length, NULL);
        }
    }
}

static int is_word(const char *text)
{
    return text[0] != '\0' && text[0] != '<' && text[0] != '#' && text[0] != '!';
}

EXPORT void *nnet3_load_acoustic_model(const char *nnet3_rxfilename)
{
    FILE *file = fopen(nnet3_rxfilename, "rb");
    if (file == NULL) {
        return NULL;
    }
    fclose(file);
    acoustic_model *model = malloc(sizeof(acoustic_model));
    model->loaded = 1;
    return model;
}

EXPORT void nnet3_free_acoustic_model(void *acoustic_model)
{
    free(acoustic_model);
}

/* The word symbol file has "word id" on each line. The decoding graph and phone symbols are only
 * checked to be readable. */
EXPORT void *nnet3_load_language_model(const char *fst_rxfilename, const char *word_syms_rxfilename, const char *phone_syms_rxfilename)
{
    FILE *fst = fopen(fst_rxfilename, "rb");
    if (fst == NULL) {
        return NULL;
    }
    fclose(fst);
    if (phone_syms_rxfilename != NULL) {
        FILE *phones = fopen(phone_syms_rxfilename, "rb");
        if (phones == NULL) {
            return NULL;
        }
        fclose(phones);
    }
    FILE *file = fopen(word_syms_rxfilename, "rb");
    if (file == NULL) {
        return NULL;
    }

    language_model *model = calloc(1, sizeof(language_model));
    int capacity = 0;
    char line[4096];
    while (fgets(line, sizeof(line), file) != NULL) {
        size_t length = strcspn(line, "\r\n");
        line[length] = '\0';
        char *separator = strrchr(line, ' ');
        if (separator == NULL) {
            separator = strrchr(line, '\t');
        }
        if (separator == NULL) {
            continue;
        }
        *separator = '\0';
        if (!is_word(line)) {
            continue;
        }
        if (model->number_of_words == capacity) {
            capacity = capacity == 0 ? 64 : capacity * 2;
            model->words = realloc(model->words, capacity * sizeof(word_symbol));
        }
        model->words[model->number_of_words].id = atoi(separator + 1);
        model->words[model->number_of_words].text = copy_text(line, strlen(line));
        model->number_of_words++;
    }
    fclose(file);
    return model;
}

EXPORT void nnet3_free_language_model(void *language_model_ptr)
{
    language_model *model = language_model_ptr;
    if (model == NULL) {
        return;
    }
    for (int i = 0; i < model->number_of_words; i++) {
        free(model->words[i].text);
    }
    free(model->words);
    free(model);
}

EXPORT void *nnet3_faster_configuration_initialize(void *acoustic_model, void *language_model_ptr, int argc, char **argv)
{
    if (acoustic_model == NULL || language_model_ptr == NULL) {
        return NULL;
    }
    configuration *config = malloc(sizeof(configuration));
    config->language_model = language_model_ptr;
    config->min_trailing_silence = DEFAULT_MIN_TRAILING_SILENCE;
    read_min_trailing_silence(argc, argv, &config->min_trailing_silence);
    return config;
}

EXPORT void nnet3_faster_configuration_free(void *configuration)
{
    free(configuration);
}

EXPORT void *nnet3_faster_decoder_initialize(void *configuration_ptr)
{
    configuration *config = configuration_ptr;
    if (config == NULL) {
        return NULL;
    }
    decoder *dec = calloc(1, sizeof(decoder));
    dec->configuration = config;
    dec->min_trailing_silence = config->min_trailing_silence;
    return dec;
}

static void reset_utterance(decoder *dec)
{
    dec->frame_fill = 0;
    dec->utterance_samples = 0;
    dec->number_of_stretches = 0;
    dec->in_stretch = 0;
    dec->silent_frames = 0;
    dec->endpoint = 0;
}

EXPORT void nnet3_faster_decoder_free(void *decoder_ptr)
{
    decoder *dec = decoder_ptr;
    if (dec == NULL) {
        return;
    }
    free(dec->frame);
    free(dec->stretches);
    free(dec);
}

static void process_frame(decoder *dec, const float *samples, int length)
{
    double energy = 0;
    for (int i = 0; i < length; i++) {
        energy += (double)samples[i] * samples[i];
    }
    int voiced = sqrt(energy / length) > VOICED_RMS;
    int64_t frame_start = dec->utterance_samples;
    dec->utterance_samples += length;

    if (voiced) {
        stretch *current;
        if (!dec->in_stretch) {
            if (dec->number_of_stretches == dec->capacity) {
                dec->capacity = dec->capacity == 0 ? 16 : dec->capacity * 2;
                dec->stretches = realloc(dec->stretches, dec->capacity * sizeof(stretch));
            }
            current = &dec->stretches[dec->number_of_stretches++];
            memset(current, 0, sizeof(stretch));
            current->start = frame_start;
            dec->in_stretch = 1;
            dec->silent_frames = 0;
        }
        else {
            current = &dec->stretches[dec->number_of_stretches - 1];
        }
        // Crossings are counted inside voiced frames, and across a frame boundary only when the
        // frame before was voiced too.
        float previous = dec->silent_frames == 0 && current->voiced_frames > 0 ? dec->previous_sample : samples[0];
        for (int i = 0; i < length; i++) {
            if ((previous >= 0) != (samples[i] >= 0)) {
                current->zero_crossings++;
            }
            previous = samples[i];
        }
        dec->previous_sample = previous;
        current->frames += dec->silent_frames + 1;
        current->voiced_frames++;
        current->voiced_samples += length;
        current->end = dec->utterance_samples;
        dec->silent_frames = 0;
    }
    else if (dec->in_stretch) {
        dec->silent_frames++;
        if (dec->silent_frames >= HANGOVER_FRAMES) {
            dec->in_stretch = 0;
        }
    }

    if (dec->number_of_stretches > 0) {
        int64_t trailing_silence = dec->utterance_samples - dec->stretches[dec->number_of_stretches - 1].end;
        if (trailing_silence > 0 && trailing_silence >= dec->min_trailing_silence * dec->sample_frequency) {
            dec->in_stretch = 0;
            dec->endpoint = 1;
        }
    }
}

/* Samples are raw 16-bit values held as floats. Returns 1 at an endpoint. */
EXPORT int nnet3_faster_decoder_advance(void *decoder_ptr, float sample_frequency, float *samples, int number_of_samples)
{
    decoder *dec = decoder_ptr;
    if (dec->frame == NULL || dec->sample_frequency != sample_frequency) {
        dec->sample_frequency = sample_frequency;
        dec->frame_length = (int)(sample_frequency / 100);
        if (dec->frame_length < 1) {
            dec->frame_length = 1;
        }
        free(dec->frame);
        dec->frame = malloc(dec->frame_length * sizeof(float));
        dec->frame_fill = 0;
    }
    for (int i = 0; i < number_of_samples && !dec->endpoint; i++) {
        dec->frame[dec->frame_fill++] = samples[i];
        if (dec->frame_fill == dec->frame_length) {
            process_frame(dec, dec->frame, dec->frame_length);
            dec->frame_fill = 0;
        }
    }
    return dec->endpoint;
}

EXPORT void *nnet3_faster_decoder_set_endpoint_detection(void *decoder_ptr, int argc, char **argv)
{
    decoder *dec = decoder_ptr;
    read_min_trailing_silence(argc, argv, &dec->min_trailing_silence);
    return dec;
}

static const word_symbol *stretch_word(const decoder *dec, const stretch *s)
{
    const language_model *model = dec->configuration->language_model;
    if (model->number_of_words == 0 || s->voiced_samples == 0) {
        return NULL;
    }
    double frequency = s->zero_crossings / 2.0 / (s->voiced_samples / (double)dec->sample_frequency);
    int index = (int)(frequency / 100 + 0.5) - 1;
    if (index < 0) {
        index = 0;
    }
    return &model->words[index % model->number_of_words];
}

static int to_ms(const decoder *dec, int64_t samples)
{
    return dec->sample_frequency > 0 ? (int)(samples * 1000 / (int64_t)dec->sample_frequency) : 0;
}

EXPORT void nnet3_faster_decoder_get_partial(void *decoder_ptr, void **partial_result)
{
    decoder *dec = decoder_ptr;
    native_partial_recognition *partial = calloc(1, sizeof(native_partial_recognition));
    partial->words = calloc(dec->number_of_stretches + 1, sizeof(native_partial_recognition_word));
    for (int i = 0; i < dec->number_of_stretches; i++) {
        const word_symbol *word = stretch_word(dec, &dec->stretches[i]);
        if (word == NULL) {
            continue;
        }
        native_partial_recognition_word *out = &partial->words[partial->number_of_words++];
        out->word_id = word->id;
        out->orthography_length = (int)strlen(word->text);
        out->orthography = copy_text(word->text, strlen(word->text));
    }
    *partial_result = partial;
}

EXPORT void nnet3_faster_decoder_get_final(void *decoder_ptr, void **recognition_result)
{
    decoder *dec = decoder_ptr;
    native_recognition_result *result = calloc(1, sizeof(native_recognition_result));
    native_n_best_result *best = calloc(1, sizeof(native_n_best_result));
    result->number_of_n_best_results = 1;
    result->n_best_results = best;
    best->words = calloc(dec->number_of_stretches + 1, sizeof(native_word));
    int64_t end = dec->utterance_samples;
    for (int i = 0; i < dec->number_of_stretches; i++) {
        const stretch *s = &dec->stretches[i];
        const word_symbol *word = stretch_word(dec, s);
        if (word == NULL) {
            continue;
        }
        native_word *out = &best->words[best->number_of_words++];
        out->word_id = word->id;
        out->orthography_length = (int)strlen(word->text);
        out->orthography = copy_text(word->text, strlen(word->text));
        out->start_time_in_ms = to_ms(dec, s->start);
        out->length_in_ms = to_ms(dec, s->end) - out->start_time_in_ms;
        out->confidence = (double)s->voiced_frames / s->frames;
        best->likelihood += log(out->confidence);
        end = s->end;
    }
    best->length_in_ms = to_ms(dec, end);
    reset_utterance(dec);
    *recognition_result = result;
}

/* The samples left over from the last whole frame are taken as a short frame. */
EXPORT void nnet3_faster_decoder_end_of_audio(void *decoder_ptr)
{
    decoder *dec = decoder_ptr;
    if (dec->frame_fill > 0 && !dec->endpoint) {
        process_frame(dec, dec->frame, dec->frame_fill);
    }
    dec->frame_fill = 0;
    dec->in_stretch = 0;
}

EXPORT void nnet3_free_partial_recognition(void *partial_recognition)
{
    native_partial_recognition *partial = partial_recognition;
    if (partial == NULL) {
        return;
    }
    for (int i = 0; i < partial->number_of_words; i++) {
        free(partial->words[i].orthography);
    }
    free(partial->words);
    free(partial);
}

EXPORT void nnet3_free_recognition_result(void *recognition_result)
{
    native_recognition_result *result = recognition_result;
    if (result == NULL) {
        return;
    }
    for (int n = 0; n < result->number_of_n_best_results; n++) {
        native_n_best_result *best = &result->n_best_results[n];
        for (int i = 0; i < best->number_of_words; i++) {
            free(best->words[i].orthography);
        }
        free(best->words);
        free(best->phones);
    }
    free(result->n_best_results);
    free(result);
}
