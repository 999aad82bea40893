-- The world VM's tables before a rule, theme and stage are loaded into it.
rule = {}
stage = {}
walker = {}
