-- Schema der Datenbank gamestats.sqlite für das Admintool.
-- Die Tabellen Sessiontable, Spieler und Spieltyp entsprechen genau der Abbildung durch
-- GamestatsDbContext (erzeugt mit Database.GenerateCreateScript()).

CREATE TABLE "Sessiontable" (
    "Id" INTEGER NOT NULL CONSTRAINT "PK_Sessiontable" PRIMARY KEY AUTOINCREMENT,
    "Name" TEXT NULL,
    "Fk_Spieltyp" INTEGER NOT NULL,
    "Created" TEXT NOT NULL
);

CREATE TABLE "Spieler" (
    "Id" INTEGER NOT NULL CONSTRAINT "PK_Spieler" PRIMARY KEY AUTOINCREMENT,
    "Nickname" TEXT NOT NULL,
    "Vorname" TEXT NULL,
    "Name" TEXT NULL,
    "Fk_Spielgruppe" INTEGER NOT NULL,
    "Created" TEXT NOT NULL,
    "Updated" TEXT NULL,
    "Deleted" INTEGER NOT NULL
);

CREATE TABLE "Spieltyp" (
    "Id" INTEGER NOT NULL CONSTRAINT "PK_Spieltyp" PRIMARY KEY AUTOINCREMENT,
    "Bezeichnung" TEXT NULL
);

CREATE UNIQUE INDEX "IX_Spieler_Nickname" ON "Spieler" ("Nickname");

-- Ein Ergebnis je Sitzung, Spieler und Spiel. Wie bei Fk_Spieltyp gibt es keine
-- Fremdschlüssel-Bedingung, damit DeleteSpieler auch Spieler mit Ergebnissen löschen kann.
CREATE TABLE "Ergebnis" (
    "Id" INTEGER NOT NULL CONSTRAINT "PK_Ergebnis" PRIMARY KEY AUTOINCREMENT,
    "Fk_Session" INTEGER NOT NULL,
    "Fk_Spieler" INTEGER NOT NULL,
    "Spielnummer" INTEGER NOT NULL,
    "Punkte" INTEGER NOT NULL
);

-- Summe der Punkte je Sitzung und Spieler (HeaderResultView)
CREATE VIEW "HeaderResult" AS
SELECT "s"."Name" AS "Gamesession",
       "p"."Nickname" AS "Spieler",
       SUM("e"."Punkte") AS "Result"
FROM "Ergebnis" AS "e"
JOIN "Sessiontable" AS "s" ON "s"."Id" = "e"."Fk_Session"
JOIN "Spieler" AS "p" ON "p"."Id" = "e"."Fk_Spieler"
GROUP BY "s"."Id", "p"."Id";

-- Eine Zeile je Ergebnis (SoloResultView)
CREATE VIEW "SoloResults" AS
SELECT "s"."Name" AS "Gamesession",
       "e"."Punkte" AS "Ergebnis",
       CAST("e"."Spielnummer" AS TEXT) AS "Spielnummer",
       "p"."Nickname" AS "Playername"
FROM "Ergebnis" AS "e"
JOIN "Sessiontable" AS "s" ON "s"."Id" = "e"."Fk_Session"
JOIN "Spieler" AS "p" ON "p"."Id" = "e"."Fk_Spieler";
